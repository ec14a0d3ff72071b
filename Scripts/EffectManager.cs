/*
 * Holds the effect and sound names for three moments of a power (firing from the toolbar,
 * activation in a queue, and landing a hit) and plays them around a figure through
 * Utils.PlayEffect. Each Play method first reads names from the properties, swapping in KO,
 * critical or miss variants where the rules below allow, then spawns each non-empty name at
 * overhead, head, chest or floor height. Visual effects are skipped for targets whose FigureBase
 * reports itself offscreen, while sounds still play. The FigureBase overloads read the game
 * object, figure height and chest offset from the figure and forward to the versions that take
 * explicit parameters. Property setters only fill empty fields, so they act as defaults and never
 * overwrite a value already set.
 */
using UnityEngine;
using System;

/// <summary>
/// Serializable so it can be stored inside a component; it has no constructor, so defaults reach
/// the fields through the property setters and SetStringIfNull.
/// </summary>
[System.Serializable]
public class EffectManager
{
    #region instance_variables

    /// <summary>
    /// When true, each Play method logs the names it picked after spawning them.
    /// </summary>
    [SerializeField]
    public bool m_bDebug;

    [SerializeField]
    public string m_sOverheadImmediateEffect;

    [SerializeField]
    public string m_sHeadImmediateEffect;

    [SerializeField]
    public string m_sChestImmediateEffect;

    [SerializeField]
    public string m_sFloorImmediateEffect;

    /// <summary>
    /// Attach flag that the FigureBase overload of PlayImmediateEffects passes for the sound and
    /// the overhead, head and chest effects; the floor immediate effect uses
    /// m_bAttachFloorActivationEffect instead.
    /// </summary>
    [SerializeField]
    public bool m_bAttachImmediateEffects = false;

    [SerializeField]
    public string m_sOverheadActivationEffect;

    [SerializeField]
    public string m_sHeadActivationEffect;

    [SerializeField]
    public string m_sChestActivationEffect;

    [SerializeField]
    public string m_sFloorActivationEffect;

    /// <summary>
    /// Attach flag for the floor effect in both PlayActivationEffects and PlayImmediateEffects,
    /// used in place of the bAttachIfNeeded argument for that one spawn.
    /// </summary>
    [SerializeField]
    public bool m_bAttachFloorActivationEffect = false;

    /// <summary>
    /// Attach flag that the FigureBase overload of PlayActivationEffects passes for the sound and
    /// the non-floor activation effects.
    /// </summary>
    public bool m_bAttachActivationEffect = true;

    /// <summary>
    /// When true, both PlayActivationEffects overloads return before spawning anything, the sound
    /// included.
    /// </summary>
    [SerializeField]
    public bool m_bSkipActivationEffects = false;

    [SerializeField]
    public string m_sOverheadHitEffect;

    [SerializeField]
    public string m_sChestHitEffect;

    [SerializeField]
    public string m_sFloorHitEffect;

    /// <summary>
    /// Attach flag for the floor effect in PlayHitEffects, whichever of hit, KO, crit or miss was
    /// picked; there the chest effect and sound are always attached and the overhead effect never
    /// is.
    /// </summary>
    [SerializeField]
    public bool m_bAttachFloorHitEffect = false;

    /// <summary>
    /// KO names replace the matching hit names only when they are non-empty, so leaving one empty
    /// lets the hit effect play on a KO.
    /// </summary>
    [SerializeField]
    public string m_sOverheadKOEffect;

    [SerializeField]
    public string m_sChestKOEffect;

    [SerializeField]
    public string m_sFloorKOEffect;

    /// <summary>
    /// Miss names replace the hit names even when empty, so an empty miss name suppresses that slot
    /// on a miss.
    /// </summary>
    [SerializeField]
    public string m_sOverheadMissEffect;

    [SerializeField]
    public string m_sChestMissEffect;

    [SerializeField]
    public string m_sFloorMissEffect;

    /// <summary>
    /// Crit names, like KO names, override the hit names only when non-empty.
    /// </summary>
    [SerializeField]
    public string m_sOverheadCritEffect;

    [SerializeField]
    public string m_sChestCritEffect;

    [SerializeField]
    public string m_sFloorCritEffect;

    [SerializeField]
    public string m_weaponEffect;

    [SerializeField]
    public string m_sImmediateSoundEffect;

    [SerializeField]
    public string m_sActivateSoundEffect;

    [SerializeField]
    public string m_sHitSoundEffect;

    [SerializeField]
    public string m_sKOSoundEffect;

    [SerializeField]
    public string m_sMissSoundEffect;

    [SerializeField]
    public string m_sCritSoundEffect;

    /// <summary>
    /// When true, a KO on a target whose IsFigure returns false drops the overhead effect, so
    /// destroyed objects show no popup; this only applies when an overhead KO effect is defined.
    /// </summary>
    [SerializeField]
    public bool m_bNoKoTextForObjects = true;

    /// <summary>
    /// Sound used for every KO on a target whose IsPlayer returns true, replacing both the hit
    /// sound and any KOSound.
    /// </summary>
    private string m_sPlayerKOSound = "Sounds/heroes/fx_sound_hero_ko";

    #endregion //instance_variables



    #region activation_effects
    //play activation effects
    //this gets called when a figure is activated in a queue
    public void PlayActivationEffects(GameObject gsTarget, Transform tTransform, float fHeadHeight, float fChestHeight, bool bAttachIfNeeded)
    {
        // The skip check comes first, so no names are read and nothing spawns, sound included.
        if (SkipActivationEffects)
        {
            return;
        }

        // Snapshot of the activation names; each empty or null one is skipped below.
        string sOverheadEffect = OverheadActivationEffect;
        string sHeadEffect = HeadActivationEffect;
        string sChestEffect = ChestActivationEffect;
        string sFloorEffect = FloorActivationEffect;
        string sSound = ActivationSound;

        Vector3 vOverheadPos;
        bool bOverheadPosAttached;
        
        bool bOnScreen=true;
        Transform tParent = null;

        // With no target game object the effects get no parent and count as onscreen; a target
        // without a FigureBase also counts as onscreen.
        if(gsTarget)
        {
            tParent = gsTarget.transform;
            FigureBase fbTarget = gsTarget.GetComponent<FigureBase>();
            if(fbTarget)
            {
                bOnScreen = fbTarget.IsOnscreen;
            }
        }

        //overhead effect
        if (bOnScreen && bOnScreen && !string.IsNullOrEmpty(sOverheadEffect))
        {
            // The overhead effect sits 2 units above the head height; e.g. a transform at y 0 with
            // fHeadHeight 1.5 spawns it at y 3.5.
            vOverheadPos = tTransform.position;
            vOverheadPos.y += fHeadHeight + 2f;
            bOverheadPosAttached = bAttachIfNeeded;
            Utils.PlayEffect(sOverheadEffect, vOverheadPos, bOverheadPosAttached, tParent);
        }

        //head effect
        if (bOnScreen && !string.IsNullOrEmpty(sHeadEffect))
        {
            vOverheadPos = tTransform.position;
            vOverheadPos.y += fHeadHeight;
            bOverheadPosAttached = bAttachIfNeeded;
            Utils.PlayEffect(sHeadEffect, vOverheadPos, bOverheadPosAttached, tParent);
        }

        // The sound is not gated on bOnScreen, so offscreen figures are still heard; it spawns at
        // the transform's own position.
        if (!string.IsNullOrEmpty(sSound))
        {
            vOverheadPos = tTransform.position;
            bOverheadPosAttached = bAttachIfNeeded;
            Utils.PlayEffect(sSound, vOverheadPos, bOverheadPosAttached, tParent);
        }

        //chest effect
        if (bOnScreen && !string.IsNullOrEmpty(sChestEffect))
        {
            vOverheadPos = tTransform.position;
            vOverheadPos.y += fChestHeight;
            bOverheadPosAttached = bAttachIfNeeded;
            Utils.PlayEffect(sChestEffect, vOverheadPos, bOverheadPosAttached, tParent);
        }

        //floor effect
        if (bOnScreen && !string.IsNullOrEmpty(sFloorEffect))
        {
            // The floor effect spawns at the transform's own position and uses
            // m_bAttachFloorActivationEffect rather than bAttachIfNeeded.
            vOverheadPos = new Vector3(tTransform.position.x, tTransform.position.y, tTransform.position.z);
            bOverheadPosAttached = m_bAttachFloorActivationEffect;
            Utils.PlayEffect(sFloorEffect, vOverheadPos, bOverheadPosAttached, tParent);
        }

        if(m_bDebug)
            Debug.Log("EffectManager::PlayActivationEffects overhead:" + sOverheadEffect + " head:" + sHeadEffect + " sound:" + sSound + " chest: " + sChestEffect + "floor:" + sFloorEffect);
    }

    // Play Activation Effects
    // This method will play ONLY activation effects for a given FigureBase
    public void PlayActivationEffects(FigureBase fbSource)
    {
        if (SkipActivationEffects)
        {
            return;
        }

        bool attach = m_bAttachActivationEffect;
        
        
        // The full figure height serves as the head height and the chest offset as the chest
        // height, both added to the transform's y in the overload above.
        PlayActivationEffects(fbSource.GetGameObject(), fbSource.transform, fbSource.GetFigureHeight(), fbSource.GetChestHeightOffset(), attach);
    }

    #endregion



    #region hit_effects
    //play hit effects



    public void PlayHitEffects(FigureBase fbTarget, bool bIsKO = false, PowerBase.AttackResult iResult = default(PowerBase.AttackResult))

    {
        // Start from the plain hit names; the KO or result branches below may replace each slot.
        string sOverheadEffect = OverheadHitEffect;
        string sChestEffect = ChestHitEffect;
        string sFloorEffect = FloorHitEffect;
        string sSound = HitSound;


        // A KO takes precedence over the attack result, so a killing critical hit plays KO
        // effects, not crit ones.
        if (bIsKO)
        {
            //replace effects with ko ones if they are defined
            if (!string.IsNullOrEmpty(OverheadKOEffect))
            {
                // The object check sits inside this block, so a non-figure target without an
                // overhead KO effect still shows the overhead hit effect.
                sOverheadEffect = OverheadKOEffect;

                //we don't want ko popup for objects. e.g if a briefcase is destructable, you see "boom", and "+10xp" text when destroyed
                if (m_bNoKoTextForObjects == true && fbTarget.IsFigure() == false)
                {                    
                    sOverheadEffect = "";
                }
            }

            if (!string.IsNullOrEmpty(ChestKOEffect))
            {
                sChestEffect = ChestKOEffect;
            }

            if (!string.IsNullOrEmpty(FloorKOEffect))
            {
                sFloorEffect = FloorKOEffect;
            }

            if (!string.IsNullOrEmpty(KOSound))
            {
                sSound = KOSound;
            }

            // The player check runs after the KOSound swap, so for players it overrides any
            // KOSound.
            if (fbTarget.IsPlayer())
            {
                sSound = m_sPlayerKOSound;
            }
        }
        else
        {
            // missed and critical effect.
            switch (iResult)
            {
                // Any result other than CRITSUCCESS or MISS, including the default argument unless
                // it equals one of them, keeps the plain hit names.
                case PowerBase.AttackResult.CRITSUCCESS:
                    if (!string.IsNullOrEmpty(OverheadCritEffect))
                    {
                        sOverheadEffect = OverheadCritEffect;
                    }

                    if (!string.IsNullOrEmpty(ChestCritEffect))
                    {
                        sChestEffect = ChestCritEffect;
                    }

                    if (!string.IsNullOrEmpty(FloorCritEffect))
                    {
                        sFloorEffect = FloorCritEffect;
                    }

                    if (!string.IsNullOrEmpty(CritSound))
                    {
                        sSound = CritSound;
                    }
                    break;

                // Miss overrides are unconditional: an empty miss name or MissSound suppresses
                // that overhead, chest or sound slot, while the floor keeps the hit floor effect.
                case PowerBase.AttackResult.MISS:
                    sOverheadEffect = OverheadMissEffect;
                    sChestEffect = ChestMissEffect;
                    sFloorEffect = FloorHitEffect; //miss spark automatically generated in code right now. we may want to do miss floor effect later
                    
                    sSound = MissSound;
                    break;
            }
        }


        //play overhead effect
        Vector3 vEffectPos;
        bool bAttachedToTransform;
        // Read once; it gates every visual slot but not the sound.
        bool bOnscreen = fbTarget.IsOnscreen;

        if (bOnscreen && !string.IsNullOrEmpty(sOverheadEffect))
        {
            // The overhead effect here sits 1 unit above figure height, against 2 for activation
            // and immediate effects, and is given the target as parent but spawned unattached.
            vEffectPos = fbTarget.transform.position;
            vEffectPos.y += fbTarget.GetFigureHeight() + 1f;
            bAttachedToTransform = false;
            Utils.PlayEffect(sOverheadEffect, vEffectPos, bAttachedToTransform, fbTarget.transform);
        }

        //play hit sound?
        if (!string.IsNullOrEmpty(sSound))
        {
            // Sound and chest effect both spawn at GetChestPosition and are attached so they
            // follow the target.
            vEffectPos = fbTarget.GetChestPosition();            
            bAttachedToTransform = true;
            Utils.PlayEffect(sSound, vEffectPos, bAttachedToTransform, fbTarget.transform);
        }

        //play chest effect
        if (bOnscreen && !string.IsNullOrEmpty(sChestEffect))
        {
            vEffectPos = fbTarget.GetChestPosition();
            bAttachedToTransform = true;
            Utils.PlayEffect(sChestEffect, vEffectPos, bAttachedToTransform, fbTarget.transform);
        }

        //play floor effect
        if (bOnscreen && !string.IsNullOrEmpty(sFloorEffect))
        {
            // The floor effect spawns at GetPosition and attaches only when
            // m_bAttachFloorHitEffect is set.
            vEffectPos = fbTarget.GetPosition();
            bAttachedToTransform = m_bAttachFloorHitEffect;
            Utils.PlayEffect(sFloorEffect, vEffectPos, bAttachedToTransform, fbTarget.transform);
        }

        if (m_bDebug)
            Debug.Log("EffectManager::PlayHitEffects overhead:" + sOverheadEffect + " head:" + m_sHeadActivationEffect + " sound:" + sSound + " chest:" + sChestEffect + " floor:" + sFloorEffect);
    }

    #endregion //hit_effects



    #region immediate_effects
    // Play Immediate Effect - "CastUniversal"
    // This method will spawn all the effects and sounds for the given figure.
    public void PlayImmediateEffects(FigureBase fbSource)
    {
        bool attach = m_bAttachImmediateEffects;

        // Forwards the figure's game object, transform, height and chest offset with
        // m_bAttachImmediateEffects; unlike activation, there is no skip flag.
        PlayImmediateEffects(fbSource.GetGameObject(), fbSource.transform, fbSource.GetFigureHeight(), fbSource.GetChestHeightOffset(), attach);
    }

    //immediate effects (toolbar power fired)
    public void PlayImmediateEffects(GameObject gsTarget, Transform tTransform, float fHeadHeight, float fChestHeight, bool bAttachIfNeeded)
    {
        string sOverheadEffect = OverheadImmediateEffect;
        string sHeadEffect = HeadImmediateEffect;
        string sChestEffect = ChestImmediateEffect;
        string sFloorEffect = FloorImmediateEffect;
        string sSound = ImmediateSound;

        Vector3 vOverheadPos;
        bool bOverheadPosAttached;

        bool bOnScreen=true;
        Transform tParent = null;

        if(gsTarget)
        {
            tParent = gsTarget.transform;
            FigureBase fbTarget = gsTarget.GetComponent<FigureBase>();
            if(fbTarget)
            {
                bOnScreen = fbTarget.IsOnscreen;
            }
        }

        // Here the sound is spawned before any visual effect and is not gated on bOnScreen.
        if (!string.IsNullOrEmpty(sSound))
        {
            vOverheadPos = tTransform.position;
            bOverheadPosAttached = bAttachIfNeeded;
            Utils.PlayEffect(sSound, vOverheadPos, bOverheadPosAttached,tParent);
        }

        //overhead effect
        if (bOnScreen && !string.IsNullOrEmpty(sOverheadEffect))
        {
            vOverheadPos = tTransform.position;
            vOverheadPos.y += fHeadHeight + 2f;
            bOverheadPosAttached = bAttachIfNeeded;
            Utils.PlayEffect(sOverheadEffect, vOverheadPos, bOverheadPosAttached, tParent);
        }

        //head effect
        if (bOnScreen && !string.IsNullOrEmpty(sHeadEffect))
        {
            vOverheadPos = tTransform.position;
            vOverheadPos.y += fHeadHeight;
            bOverheadPosAttached = bAttachIfNeeded;
            Utils.PlayEffect(sHeadEffect, vOverheadPos, bOverheadPosAttached, tParent);
        }

        //chest effect
        if (bOnScreen && !string.IsNullOrEmpty(sChestEffect))
        {
            vOverheadPos = tTransform.position;
            vOverheadPos.y += fChestHeight;
            bOverheadPosAttached = bAttachIfNeeded;
            Utils.PlayEffect(sChestEffect, vOverheadPos, bOverheadPosAttached, tParent);
        }

        //floor effect
        if (bOnScreen && !string.IsNullOrEmpty(sFloorEffect))
        {
            // The floor immediate effect takes its attach flag from
            // m_bAttachFloorActivationEffect, the same field the activation floor effect uses.
            vOverheadPos = new Vector3(tTransform.position.x, tTransform.position.y, tTransform.position.z);
            bOverheadPosAttached = m_bAttachFloorActivationEffect;
            Utils.PlayEffect(sFloorEffect, vOverheadPos, bOverheadPosAttached, tParent);
        }

        if (m_bDebug)
            Debug.Log("EffectManager::PlayImmediateEffects overhead:" + sOverheadEffect + " head:" + sHeadEffect + " sound:" + sSound + " chest: " + sChestEffect + "floor:" + sFloorEffect);
    }

    #endregion //immediate_effects

    public void PlayEffect(string sEffectName, AttackInfo info, GameState gameState, Vector3 vecPosition, bool bAttachToSource = false)
    {
        // The effect is parented to the attack target's game object, while the position and attach
        // flag come straight from the caller.
        Transform tParent = info.Target.GetGameObject().transform;

        
        Utils.PlayEffect(sEffectName, vecPosition, bAttachToSource, tParent);
    }

    #region properties

    /// <summary>
    /// Getters return the raw field; setters go through SetStringIfNull, so an assignment only
    /// takes effect while the field is null or empty.
    /// </summary>
    public string WeaponEffect
    {
        get { return m_weaponEffect; }
        set { SetStringIfNull(ref m_weaponEffect, value); }
    }

    public string OverheadKOEffect
    {
        get { return m_sOverheadKOEffect; }
        set { SetStringIfNull(ref m_sOverheadKOEffect, value); }
    }

    public string ChestKOEffect
    {
        get { return m_sChestKOEffect; }
        set { SetStringIfNull(ref m_sChestKOEffect, value); }
    }

    public string FloorKOEffect
    {
        get { return m_sFloorKOEffect; }
        set { SetStringIfNull(ref m_sFloorKOEffect, value); }
    }

    public string OverheadHitEffect
    {
        get { return m_sOverheadHitEffect; }
        set { SetStringIfNull(ref m_sOverheadHitEffect, value); }
    }

    public string ChestHitEffect
    {
        get { return m_sChestHitEffect; }
        set { SetStringIfNull(ref m_sChestHitEffect, value); }
    }

    public string FloorHitEffect
    {
        get { return m_sFloorHitEffect; }
        set { SetStringIfNull(ref m_sFloorHitEffect, value); }
    }

    public string OverheadActivationEffect
    {
        get { return m_sOverheadActivationEffect; }
        set { SetStringIfNull(ref m_sOverheadActivationEffect, value); }
    }

    public string HeadActivationEffect
    {
        get { return m_sHeadActivationEffect; }
        set { SetStringIfNull(ref m_sHeadActivationEffect, value); }
    }

    public string ChestActivationEffect
    {
        get { return m_sChestActivationEffect; }
        set { SetStringIfNull(ref m_sChestActivationEffect, value); }
    }

    public string FloorActivationEffect
    {
        get { return m_sFloorActivationEffect; }
        set { SetStringIfNull(ref m_sFloorActivationEffect, value); }
    }

    /// <summary>
    /// The only property whose setter assigns directly, so it can turn skipping back off.
    /// </summary>
    public bool SkipActivationEffects
    {
        get { return m_bSkipActivationEffects; }
        set { m_bSkipActivationEffects = value; }
    }

    public string OverheadCritEffect
    {
        get { return m_sOverheadCritEffect; }
        set { SetStringIfNull(ref m_sOverheadCritEffect, value); }
    }

    public string ChestCritEffect
    {
        get { return m_sChestCritEffect; }
        set { SetStringIfNull(ref m_sChestCritEffect, value); }
    }

    public string FloorCritEffect
    {
        get { return m_sFloorCritEffect; }
        set { SetStringIfNull(ref m_sFloorCritEffect, value); }
    }

    public string OverheadMissEffect
    {
        get { return m_sOverheadMissEffect; }
        set { SetStringIfNull(ref m_sOverheadMissEffect, value); }
    }

    public string ChestMissEffect
    {
        get { return m_sChestMissEffect; }
        set { SetStringIfNull(ref m_sChestMissEffect, value); }
    }

    public string FloorMissEffect
    {
        get { return m_sFloorMissEffect; }
        set { SetStringIfNull(ref m_sFloorMissEffect, value); }
    }

    public string ImmediateSound
    {
        get { return m_sImmediateSoundEffect; }
        set { SetStringIfNull(ref m_sImmediateSoundEffect, value); }
    }

    public string ActivationSound
    {
        get { return m_sActivateSoundEffect; }
        set { SetStringIfNull(ref m_sActivateSoundEffect, value); }
    }

    public string MissSound
    {
        get { return m_sMissSoundEffect; }
        set { SetStringIfNull(ref m_sMissSoundEffect, value); }
    }

    public string HitSound
    {
        get { return m_sHitSoundEffect; }
        set { SetStringIfNull(ref m_sHitSoundEffect, value); }
    }

    public string KOSound
    {
        get { return m_sKOSoundEffect; }
        set { SetStringIfNull(ref m_sKOSoundEffect, value); }
    }

    public string CritSound
    {
        get { return m_sCritSoundEffect; }
        set { SetStringIfNull(ref m_sCritSoundEffect, value); }
    }

    public string OverheadImmediateEffect
    {
        get { return m_sOverheadImmediateEffect; }
        set { SetStringIfNull(ref m_sOverheadImmediateEffect, value); }
    }

    public string HeadImmediateEffect
    {
        get { return m_sHeadImmediateEffect; }
        set { SetStringIfNull(ref m_sHeadImmediateEffect, value); }
    }

    public string ChestImmediateEffect
    {
        get { return m_sChestImmediateEffect; }
        set { SetStringIfNull(ref m_sChestImmediateEffect, value); }
    }

    public string FloorImmediateEffect
    {
        get { return m_sFloorImmediateEffect; }
        set { SetStringIfNull(ref m_sFloorImmediateEffect, value); }
    }
    #endregion

    #region pseudo_constructor
    // Since we're serializing this object
    // we can't use a constructor to make
    // our decisions. Therefore, we're instead
    // going to use this Set method to set
    // our default values.  Plus, static variables
    // won't persist either.
    protected void SetStringIfNull(ref string sTargetString, string sDefaultVal)
    {
        // Example: a field holding "spark" assigned "flash" keeps "spark", while a null or empty
        // field takes "flash"; assigning null or empty to an empty field leaves it empty.
        if (sTargetString == null || sTargetString == string.Empty)
        {
            sTargetString = sDefaultVal;
        }
    }
    #endregion

    #region hacks

    public void ForceOverheadHitEffect(string strNew)
    {
        // Writes the field directly, so unlike the OverheadHitEffect setter it can replace a name
        // already set or clear it.
        m_sOverheadHitEffect = strNew;
    }

    #endregion
}
