/*
 * Drives one figure's HUD dial: a portrait, two spinning active-power buttons each backed by a
 * hidden button, two passive icons, two duration sliders and four combat-ability icons. Assigning
 * Unit stores the figure and refreshes the icons and portrait; Update then polls that figure every
 * quarter second to gray buttons on cooldown, fill timers and tint stats against base values.
 * NewClick starts four half-turn tweens whose completions are counted in NewClickRotationDone,
 * which snaps the buttons back to rest angles and reloads the active icons. Expand and Contract
 * scale the dial up and down, and the two Activate methods either fire a power at once or queue it
 * and wobble its button until StopQueued.
 */
using UnityEngine;

public class PlayerStatDisplay : MonoBehaviour
{
    /// <summary>
    /// Update returns early until Time.time reaches m_fNextUpdateTime, so the dial is refreshed
    /// about four times per second rather than every frame.
    /// </summary>
    private const float UPDATE_DELAY = 0.25f;

    public UISprite m_portrait;

    /// <summary>
    /// Active buttons rest at 0 degrees facing the player; the hidden buttons below rest at 180
    /// degrees and are loaded with the current powers just before each spin.
    /// </summary>
    public UIImageButton m_attackActive;
    public UIImageButton m_damageActive;
    public UIImageButton m_attackHidden;
    public UIImageButton m_damageHidden;

    public UISprite m_speedPassive;
    public UISprite m_defensePassive;

    public UISlider m_attackTimer;
    public UISlider m_damageTimer;

    public UISprite m_speedAbilityIcon;
    public UISprite m_attackAbilityIcon;
    public UISprite m_defenseAbilityIcon;
    public UISprite m_damageAbilityIcon;

    public UISprite m_rotationRing;
    /// <summary>
    /// Recorded in Start from the ring's x scale; Expand tweens the ring to 1.5 times this on all
    /// axes and Contract tweens it back.
    /// </summary>
    private float m_fRotationRingBaseSize;

    public string m_particleClickDown;
    public string m_particleClickUp;
    public Vector3 m_particlePosition;

    /// <summary>
    /// Portrait's starting scale; Expand tweens the portrait to 1.5 times this value and Contract
    /// returns it here.
    /// </summary>
    private Vector3 m_iconScale;

    /// <summary>
    /// Starts at 0, so the first Update after Start runs a full pass immediately.
    /// </summary>
    private float m_fNextUpdateTime;
    
    private FigureBase m_player;

    /// <summary>
    /// Shared by every instance; -1 marks it as not yet measured, and UpdatePowerDisplay uses it as
    /// the fixed width of all four ability icons.
    /// </summary>
    private static float m_abilityWidth = -1;

    /// <summary>
    /// Counts finished button tweens of the current spin; each spin resets it and expects exactly
    /// four completions.
    /// </summary>
    private int m_iRotateDoneCount;
    /// <summary>
    /// Set when a spin starts and cleared on its fourth completion; while set, Update leaves the
    /// range-based enabling of both buttons alone.
    /// </summary>
    private bool m_bRotating;

    void Start()
    {
        // Sliders not assigned in the inspector are found among all children, inactive ones
        // included, by object name; either stays null if no child carries that name.
        if (m_attackTimer == null || m_damageTimer == null)
        {
            UISlider[] sliders = this.GetComponentsInChildren<UISlider>(true);

            foreach (var s in sliders)
            {
                if (s.name == "AttackProgress")
                    m_attackTimer = s;
                else if (s.name == "DamageProgress")
                    m_damageTimer = s;
            }
        }

        // Only the first instance to start measures the width, so later dials reuse it even if
        // their own speed icon is scaled differently.
        if (PlayerStatDisplay.m_abilityWidth == -1)
        {
            PlayerStatDisplay.m_abilityWidth = m_speedAbilityIcon.transform.localScale.x;
        }

        // Passive icons stay invisible until Expand fades them in.
        m_speedPassive.alpha = 0;
        m_defensePassive.alpha = 0;

        m_iconScale = m_portrait.transform.localScale;

        if (m_rotationRing != null)
        {
            m_fRotationRingBaseSize = m_rotationRing.transform.localScale.x;
        }

        AtlasManager.DetermineAtlasVersion(AtlasManager.GetAtlas("Power Icons"), string.Empty, string.Empty);
    }

    void Update()
    {
        if (m_fNextUpdateTime > Time.time)
            return;

        bool bOnCooldown = false;

        m_fNextUpdateTime = Time.time + UPDATE_DELAY;
        if (m_player)
        {
            // On cooldown both buttons are grayed and their enabled flag is cleared, which makes
            // ActivateAttackPower and ActivateDamagePower return early; bOnCooldown also keeps the
            // range checks below from touching them this pass.
            if (m_player.IsOnAttackCooldown())
            {
                //gray out button and mark it, dont' disable, so we can display a message
                m_attackActive.target.color = Color.gray;
                m_damageActive.target.color = Color.gray;
                m_attackActive.enabled = false;
                m_damageActive.enabled = false;
                bOnCooldown = true;
            }
            else
            {
                //button flipped on after cool down
                m_attackActive.target.color = Color.white;
                m_damageActive.target.color = Color.white;
                m_attackActive.enabled = true;
                m_damageActive.enabled = true;
            }

            SpecialPowerBase attack = m_player.GetAttackPower();
            // bCalled and bBased let IsPlayerBased ask the figure at most once per pass and hand
            // the cached answer to the damage check.
            bool bCalled = false;
            bool bBased = false;
            if (attack != null)
            {
                // A Duration of -1 means no timer, so the slider is zeroed and hidden; otherwise
                // the slider shows LifeRatio with negatives shown as 0, e.g. 0.4 fills 40% and
                // -0.2 shows empty.
                if (attack.Duration != -1)
                {
                    NGUITools.SetActive(m_attackTimer.gameObject, true);
                    if (attack.LifeRatio > 0)
                        m_attackTimer.sliderValue = attack.LifeRatio;
                    else
                        m_attackTimer.sliderValue = 0;
                }
                else
                {
                    m_attackTimer.sliderValue = 0;
                    NGUITools.SetActive(m_attackTimer.gameObject, false);
                }


                // Skipped on cooldown or mid-spin; a ranged power while the figure is based
                // disables the button and shows its pressed sprite, otherwise the button is
                // enabled with its normal sprite.
                if (!bOnCooldown && !m_bRotating)
                {
                    //if disabled, you can still use on yourself. disable indicates out of range
                    if (attack.m_range == PowerBase.Ranges.RANGE && (bBased = IsPlayerBased(ref bCalled, bBased)))
                    {
                        if (m_attackActive.enabled)
                        {
                            m_attackActive.enabled = false;
                            m_attackActive.GetComponentInChildren<UISprite>().spriteName = m_attackActive.pressedSprite;
                        }
                    }
                    else
                    {
                        if (!m_attackActive.enabled)
                        {
                            m_attackActive.enabled = true;
                            m_attackActive.GetComponentInChildren<UISprite>().spriteName = m_attackActive.normalSprite;
                        }
                    }
                }
            }
            else
            {
                // Without an attack power only the slider value is zeroed; its visibility is left
                // as it was.
                m_attackTimer.sliderValue = 0;
            }

            // The same local is reused for the damage power, which goes through the same timer and
            // range steps against the damage widgets.
            attack = m_player.GetDamagePower();
            if (attack != null)
            {
                if (attack.Duration != -1)
                {
                    NGUITools.SetActive(m_damageTimer.gameObject, true);
                    if (attack.LifeRatio >= 0)
                        m_damageTimer.sliderValue = attack.LifeRatio;
                    else
                        m_damageTimer.sliderValue = 0;
                }
                else
                {
                    NGUITools.SetActive(m_damageTimer.gameObject, false);
                    m_damageTimer.sliderValue = 0;
                }

                if (!bOnCooldown && !m_bRotating)
                {
                    //if disabled, you can still use on yourself. disable indicates out of range
                    if (attack.m_range == PowerBase.Ranges.RANGE && (bBased = IsPlayerBased(ref bCalled, bBased)))
                    {
                        if (m_damageActive.enabled)
                        {
                            m_damageActive.enabled = false;
                            m_damageActive.GetComponentInChildren<UISprite>().spriteName = m_damageActive.pressedSprite;
                        }
                    }
                    else
                    {
                        if (!m_damageActive.enabled)
                        {
                            m_damageActive.enabled = true;
                            m_damageActive.GetComponentInChildren<UISprite>().spriteName = m_damageActive.normalSprite;
                        }
                    }
                }
            }
            else
            {
                m_damageTimer.sliderValue = 0;
            }

            //Colorize the combat abilities based on base (white), boosted (green) or crippled (red)
            ColorCombatAbility(m_speedAbilityIcon, (int)m_player.GetBaseSpeed(), (int)m_player.GetModifiedSpeed());
            // Speed values are cast to int before comparison, so fractional differences in speed
            // are dropped.
            ColorCombatAbility(m_attackAbilityIcon, m_player.GetBaseAttackValue(), m_player.GetModifiedAttack(PowerBase.Ranges.BOTH));
            ColorCombatAbility(m_defenseAbilityIcon, m_player.GetBaseDefenseValue(), m_player.GetModifiedDefense(PowerBase.Ranges.BOTH));
            ColorCombatAbility(m_damageAbilityIcon, m_player.GetBaseDamageValue(), m_player.GetModifiedDamage(PowerBase.Ranges.BOTH));

        }
    }

    /// <summary>
    /// Red when the modified value is below base, green when above, white when equal; e.g. base 8
    /// with modifier 10 gives green.
    /// </summary>
    private void ColorCombatAbility(UIWidget widget, int iBase, int iMod)
    {
        if (iBase > iMod)
            widget.color = Color.red;
        else if (iBase < iMod)
            widget.color = Color.green;
        else
            widget.color = Color.white;
    }

    /// <summary>
    /// Setting the figure immediately rebuilds the power and ability icons and the portrait from
    /// it.
    /// </summary>
    public FigureBase Unit
    {
        get { return m_player; }
        set 
        { 
            m_player = value;
            UpdatePowerDisplay();
            SetPortraitIcon();
        }
    }

    /// <summary>
    /// Spin direction depends on which side of its parent the dial sits and on bDown: at positive x
    /// a down click spins counter-clockwise, at zero or negative x the same click spins clockwise.
    /// </summary>
    public void NewClick(bool bDown = true) // Newly implemented dir will give values true or flase not -1 or +1
    {
        if (transform.localPosition.x > 0)
        {
            if (bDown)
                RotateDialCCW();
            else
                RotateDialCW();
        }
        else
        {
            if (bDown)
                RotateDialCW();
            else
                RotateDialCCW();
        }

        GameObject particle;
        if (bDown) //down is true
        {
            // The pool is registered with a count of 1 right before each request; the returned
            // particle is parented under this dial and may be null.
            ResourceManager.RegisterPool(m_particleClickDown, 1);
            particle = ResourceManager.RequestPooledResource(m_particleClickDown, Vector3.zero, false, true, this.transform);
        }
        else
        {
            ResourceManager.RegisterPool(m_particleClickUp, 1);
            particle = ResourceManager.RequestPooledResource(m_particleClickUp, Vector3.zero, false, true, this.transform);
        }

        if (particle != null)
        {
            particle.transform.localPosition = m_particlePosition;
            // The particle is moved to its configured offset and put on the dial's layer.
            particle.layer = gameObject.layer;

        }

        // The rotate call above has just reloaded the hidden buttons from the current powers, so
        // this compares each displayed active icon with the current one.
        if (m_attackActive.normalSprite != m_attackHidden.normalSprite) //stop the sprite from moving if the rotation happens while its queued
            StopQueued(m_attackActive.gameObject);
        if (m_damageActive.normalSprite != m_damageHidden.normalSprite) //stop the sprite from moving if the rotation happens while its queued
            StopQueued(m_damageActive.gameObject);
    }

    /// <summary>
    /// Loads the hidden buttons, then tweens all four buttons for 0.5 s with NewClickRotationDone
    /// as their callback. Active buttons go from 0 to 179.9 and hidden ones from 180 to -0.1, both
    /// just short of a half turn; NewClickRotationDone later snaps them to exact angles.
    /// </summary>
    protected void RotateDialCCW()
    {
        m_iRotateDoneCount = 0;

        SetActiveIcon(m_attackHidden, m_player.GetAttackPower());
        SetActiveIcon(m_damageHidden, m_player.GetDamagePower());

        m_bRotating = true;

        TweenRotation tr = TweenRotation.Begin(m_attackActive.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, 179.9f)));
        tr.eventReceiver = gameObject;
        tr.callWhenFinished = "NewClickRotationDone";

        tr = TweenRotation.Begin(m_damageActive.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, 179.9f)));
        tr.eventReceiver = gameObject;
        tr.callWhenFinished = "NewClickRotationDone";

        tr = TweenRotation.Begin(m_attackHidden.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, -0.1f)));
        tr.eventReceiver = gameObject;
        tr.callWhenFinished = "NewClickRotationDone";

        tr = TweenRotation.Begin(m_damageHidden.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, -0.1f)));
        tr.eventReceiver = gameObject;
        tr.callWhenFinished = "NewClickRotationDone";

        // The ring turns from its current angle and has no callback, so it never counts toward the
        // four completions.
        if (m_rotationRing)
        {
            Vector3 vRot = m_rotationRing.transform.localEulerAngles;
            vRot.z += 179.9f;
            TweenRotation.Begin(m_rotationRing.gameObject, 0.5f, Quaternion.Euler(vRot));
        }
    }

    /// <summary>
    /// Mirror of RotateDialCCW with every angle's sign reversed: active buttons head to -179.9 and
    /// hidden ones to 0.1.
    /// </summary>
    protected void RotateDialCW()
    {
        m_iRotateDoneCount = 0;

        SetActiveIcon(m_attackHidden, m_player.GetAttackPower());
        SetActiveIcon(m_damageHidden, m_player.GetDamagePower());

        m_bRotating = true;

        TweenRotation tr = TweenRotation.Begin(m_attackActive.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, -179.9f)));
        tr.eventReceiver = gameObject;
        tr.callWhenFinished = "NewClickRotationDone";

        tr = TweenRotation.Begin(m_damageActive.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, -179.9f)));
        tr.eventReceiver = gameObject;
        tr.callWhenFinished = "NewClickRotationDone";

        tr = TweenRotation.Begin(m_attackHidden.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, 0.1f)));
        tr.eventReceiver = gameObject;
        tr.callWhenFinished = "NewClickRotationDone";

        tr = TweenRotation.Begin(m_damageHidden.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, 0.1f)));
        tr.eventReceiver = gameObject;
        tr.callWhenFinished = "NewClickRotationDone";

        if (m_rotationRing)
        {
            Vector3 vRot = m_rotationRing.transform.localEulerAngles;
            vRot.z -= 179.9f;
            TweenRotation.Begin(m_rotationRing.gameObject, 0.5f, Quaternion.Euler(vRot));
        }
    }

    /// <summary>
    /// Called once per finished button tween; a spin started before the fourth call resets the
    /// count, so only a full set of four ends the spin.
    /// </summary>
    protected void NewClickRotationDone()
    {
        ++m_iRotateDoneCount;
        if (m_iRotateDoneCount >= 4)
        {
            m_bRotating = false;

            //restore rotation second isn't at 180/-179.9
            Quaternion quatZero = Quaternion.Euler(new Vector3(0, 0, 0));
            Quaternion quat180 = Quaternion.Euler(new Vector3(0, 0, 180));

            // Active buttons return to 0 and hidden ones to 180, their rest angles for the next
            // spin.
            m_attackActive.transform.localRotation = quatZero;
            m_damageActive.transform.localRotation = quatZero;
            m_attackHidden.transform.localRotation = quat180;
            m_damageHidden.transform.localRotation = quat180;

            if (m_rotationRing)
            {
                if (Mathf.Abs(m_rotationRing.transform.localRotation.z) >= 179)
                {
                    m_rotationRing.transform.localRotation = quat180;
                }
                else
                {
                    m_rotationRing.transform.localRotation = quatZero;
                }
            }


            //we just rotated, change which icon is on top and active
            UpdatePowerDisplay();
        }
    }

    /// <summary>
    /// Does nothing without a figure. Each ability icon gets its sprite from the enum value, and an
    /// unlisted value keeps the previous sprite; the icon is then scaled to the shared width with
    /// height kept in the atlas sprite's inner aspect ratio.
    /// </summary>
    public void UpdatePowerDisplay()
    {
        if (m_player == null)
            return;

        SetPassiveIcon(m_speedPassive, m_player.GetSpeedPower());
        SetActiveIcon(m_attackActive, m_player.GetAttackPower());
        SetPassiveIcon(m_defensePassive, m_player.GetDefensePower());
        SetActiveIcon(m_damageActive, m_player.GetDamagePower());

        switch (m_player.GetSpeedAbility())
        {
            case DialSettings.SpeedAbility.NORMAL: m_speedAbilityIcon.spriteName = "foot"; break;
            case DialSettings.SpeedAbility.FLYING: m_speedAbilityIcon.spriteName = "flying"; break;
            case DialSettings.SpeedAbility.SWIMMING: m_speedAbilityIcon.spriteName = "swimming"; break;
            case DialSettings.SpeedAbility.TRANSPORTER: m_speedAbilityIcon.spriteName = "transporter"; break;
        }

        
        // E.g. a shared width of 40 and an inner sprite of 20 by 30 gives scale 2 and local scale
        // (40, 60, 1).
        float scale = PlayerStatDisplay.m_abilityWidth / m_speedAbilityIcon.GetAtlasSprite().inner.width;
        m_speedAbilityIcon.transform.localScale = new Vector3(PlayerStatDisplay.m_abilityWidth, m_speedAbilityIcon.GetAtlasSprite().inner.height * scale, 1);

        switch (m_player.GetAttackAbility())
        {
            case DialSettings.AttackAbility.NORMAL: m_attackAbilityIcon.spriteName = "fist"; break;
            case DialSettings.AttackAbility.DUO: m_attackAbilityIcon.spriteName = "duo"; break;
            case DialSettings.AttackAbility.SHARPSHOOTER: m_attackAbilityIcon.spriteName = "sharpshooter"; break;
        }

        scale = PlayerStatDisplay.m_abilityWidth / m_attackAbilityIcon.GetAtlasSprite().inner.width;
        m_attackAbilityIcon.transform.localScale = new Vector3(PlayerStatDisplay.m_abilityWidth, m_attackAbilityIcon.GetAtlasSprite().inner.height * scale, 1);

        switch (m_player.GetDefenseAbility())
        {
            case DialSettings.DefenseAbility.NORMAL: m_defenseAbilityIcon.spriteName = "shield"; break;
            case DialSettings.DefenseAbility.INDOMITABLE: m_defenseAbilityIcon.spriteName = "indomitable"; break;
        }

        scale = PlayerStatDisplay.m_abilityWidth / m_defenseAbilityIcon.GetAtlasSprite().inner.width;
        m_defenseAbilityIcon.transform.localScale = new Vector3(PlayerStatDisplay.m_abilityWidth, m_defenseAbilityIcon.GetAtlasSprite().inner.height * scale, 1);

        switch (m_player.GetDamageAbility())
        {
            case DialSettings.DamageAbility.NORMAL: m_damageAbilityIcon.spriteName = "damage"; break;
            case DialSettings.DamageAbility.GIANT: m_damageAbilityIcon.spriteName = "giant"; break;
            case DialSettings.DamageAbility.COLOSSAL: m_damageAbilityIcon.spriteName = "colossal"; break;
            case DialSettings.DamageAbility.TINY: m_damageAbilityIcon.spriteName = "tiny"; break;
        }

        scale = PlayerStatDisplay.m_abilityWidth / m_damageAbilityIcon.GetAtlasSprite().inner.width;
        m_damageAbilityIcon.transform.localScale = new Vector3(PlayerStatDisplay.m_abilityWidth, m_damageAbilityIcon.GetAtlasSprite().inner.height * scale, 1);


    }

    private void SetPortraitIcon()
    {
        AtlasManager.DetermineAtlasVersion(AtlasManager.GetAtlas("Figure Portraits"), string.Empty, string.Empty);
        // The sprite name is taken directly from the figure's m_portraitName.
        m_portrait.spriteName = m_player.m_portraitName;
    }

    /// <summary>
    /// Shows "passive_empty" when no power is given; otherwise the name is "passive_" plus the
    /// power's IconName.
    /// </summary>
    private void SetPassiveIcon(UISprite sprite, SpecialPowerBase power)
    {
        if (power == null)
        {
            sprite.spriteName = "passive_empty";
            return;
        }

        sprite.spriteName = "passive_"+power.IconName;
    }

    /// <summary>
    /// Normal and hover sprites use "activated_" plus IconName and the pressed sprite adds "_down";
    /// the target sprite is set too so the change shows without waiting for a button state change.
    /// </summary>
    private void SetActiveIcon(UIImageButton active, SpecialPowerBase power)
    {
        if (power == null)
        {
            active.normalSprite = "activated_empty";
            active.hoverSprite = "activated_empty";
            active.pressedSprite = "activated_empty";
            active.target.spriteName = "activated_empty";

            return;
        }

        active.normalSprite = "activated_" + power.IconName;
        active.hoverSprite = "activated_" + power.IconName;
        active.pressedSprite = "activated_" + power.IconName + "_down";
        active.target.spriteName = "activated_" + power.IconName;
    }

    /// <summary>
    /// Returns when the button is disabled by cooldown or by a ranged power while based, or when
    /// there is no attack power. IMMEDIATE powers fire now; any other timing is queued on the
    /// figure and its button starts wobbling.
    /// </summary>
    public void ActivateAttackPower(GameObject button)
    {
        if (!m_attackActive.enabled)
            return;
        
        SpecialPowerBase attack = m_player.GetAttackPower();

        if (attack == null)
            return;

        PlayerHelper.HasUsedSpecialPower();

        if (attack.ActivateTime == SpecialPowerBase.ActivationTime.IMMEDIATE)
        {
            m_player.ActivatePower(attack);
        }
        else
        {
            m_player.QueuePowerForActivation(attack);
            MarkPowerQueued(attack);
        }
    }

    /// <summary>
    /// Same flow as ActivateAttackPower for the damage power, without the
    /// PlayerHelper.HasUsedSpecialPower call.
    /// </summary>
    public void ActivateDamagePower(GameObject button)
    {
        if (!m_damageActive.enabled)
            return;

        SpecialPowerBase damage = m_player.GetDamagePower();

        if (damage == null)
            return;

        if (damage.ActivateTime == SpecialPowerBase.ActivationTime.IMMEDIATE)
        {
            m_player.ActivatePower(damage);
        }
        else
        {
            m_player.QueuePowerForActivation(damage);
            MarkPowerQueued(damage);
        }
    }

    /// <summary>
    /// All tweens run 0.15 s: buttons grow to 1.8, the ring to 1.5 times its base size while
    /// turning back by 179.9 degrees, the portrait to 1.5 times its scale, passives fade in, and
    /// both timers are hidden.
    /// </summary>
    public void Expand()
    {
        TweenScale.Begin(m_attackActive.gameObject, 0.15f, new Vector3(1.8f, 1.8f, 1.8f));
        TweenScale.Begin(m_damageActive.gameObject, 0.15f, new Vector3(1.8f, 1.8f, 1.8f));
        if (m_rotationRing)
        {
            TweenScale.Begin(m_rotationRing.gameObject, 0.15f, new Vector3(m_fRotationRingBaseSize, m_fRotationRingBaseSize, m_fRotationRingBaseSize) * 1.5f);

            Vector3 vRot = m_rotationRing.transform.localEulerAngles;
            vRot.z -= 179.9f;
            TweenRotation.Begin(m_rotationRing.gameObject, 0.15f, Quaternion.Euler(vRot));
        }
        TweenScale.Begin(m_portrait.gameObject, 0.15f, m_iconScale * 1.5f);

        TweenAlpha.Begin(m_speedPassive.gameObject, 0.15f, 1);
        TweenAlpha.Begin(m_defensePassive.gameObject, 0.15f, 1);

        NGUITools.SetActive(m_attackTimer.gameObject, false);
        NGUITools.SetActive(m_damageTimer.gameObject, false);

    }

    /// <summary>
    /// Reverses Expand: buttons to 1.2, ring to base size turning forward by 179.9 degrees,
    /// portrait to its start scale and passives faded out; the timers are not reshown here.
    /// </summary>
    public void Contract()
    {
        TweenScale.Begin(m_attackActive.gameObject, 0.15f, new Vector3(1.2f, 1.2f, 1.2f));
        TweenScale.Begin(m_damageActive.gameObject, 0.15f, new Vector3(1.2f, 1.2f, 1.2f));

        if (m_rotationRing)
        {
            TweenScale.Begin(m_rotationRing.gameObject, 0.15f, new Vector3(m_fRotationRingBaseSize, m_fRotationRingBaseSize, m_fRotationRingBaseSize));

            Vector3 vRot = m_rotationRing.transform.localEulerAngles;
            vRot.z += 179.9f;
            TweenRotation.Begin(m_rotationRing.gameObject, 0.15f, Quaternion.Euler(vRot));
        }

        TweenScale.Begin(m_portrait.gameObject, 0.15f, m_iconScale);

        TweenAlpha.Begin(m_speedPassive.gameObject, 0.15f, 0);
        TweenAlpha.Begin(m_defensePassive.gameObject, 0.15f, 0);
    }

    private void ShowPowerDetails(PowerBase power, Vector3 vCenter, float fRadius)
    {
    }

    /// <summary>
    /// On the first call asks the figure and sets bCalledBased; later calls return the bBased value
    /// passed back in, so the caller must store each result in that variable.
    /// </summary>
    private bool IsPlayerBased(ref bool bCalledBased, bool bBased)
    {
        if (bCalledBased)
            return bBased;
        
        bCalledBased = true;
        return m_player.IsBased();
    }

    /// <summary>
    /// Only the figure's current attack or damage power has a button; any other power is ignored.
    /// </summary>
    public void MarkPowerQueued(PowerBase power, float fTime = 0)
    {
        GameObject icon;
        if (power == m_player.GetAttackPower())
            icon = m_attackActive.gameObject;
        else if (power == m_player.GetDamagePower())
            icon = m_damageActive.gameObject;
        else
            return;

        // The button's first UISprite swings between -10 and 10 degrees in a 0.5 s ping-pong that
        // runs until StopQueued disables it.
        TweenRotation tr = TweenRotation.Begin(icon.GetComponentInChildren<UISprite>().gameObject, 0.5f, Quaternion.Euler(0, 0, 10));
        tr.from = new Vector3(0, 0, -10); 
        tr.style = UITweener.Style.PingPong;
    }

    /// <summary>
    /// Matches the power to a button the same way as MarkPowerQueued and ignores powers that are
    /// neither.
    /// </summary>
    public void StopQueued(PowerBase power)
    {
            GameObject icon;
            if (power == m_player.GetAttackPower())
                icon = m_attackActive.gameObject;
            else if (power == m_player.GetDamagePower())
                icon = m_damageActive.gameObject;
            else
                return;

            StopQueued(icon);
    }

    /// <summary>
    /// Disables any rotation tween on the button's first UISprite and puts that sprite back at zero
    /// rotation; a button with no UISprite is left alone.
    /// </summary>
    protected void StopQueued(GameObject icon)
    {
        UISprite sprite = icon.GetComponentInChildren<UISprite>();
        if (sprite == null)
            return;

        TweenRotation tr = sprite.GetComponent<TweenRotation>();
        if (tr != null)
            tr.enabled = false;

        sprite.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

}
