/*
 * A grid-based arena object that does not move on its own, can take delayed damage, and steers
 * figures that walk into it. Start copies its inspector fields into inherited flags before
 * Initialize and claims its tile only when the player cannot attack it. Update removes objects
 * that fell below y = -100, and otherwise applies any pending timed damage before the base update.
 * OnTriggerEnter compares the tiles of the touching figure, this object and the figure's
 * destination, then sidesteps, retargets or stops that figure. KO and TakeDamage send data through
 * DestroyObjectObj and KOTHObj before deferring to the base class.
 */
using UnityEngine;

/// <summary>
/// 物体智能类
/// </summary>
public class object_ai : FigureBase
{
    public Activatable m_ActivationScript;

    /// <summary>
    /// 应用伤害的时间
    /// </summary>
    private float m_fTimeToApplyDamage;

    /// <summary>
    /// 定时伤害量
    /// </summary>
    private int m_iTimedDamageAmount;

    /// <summary>
    /// 玩家是否可以攻击
    /// </summary>
    public bool m_playerAttackable = true;

    /// <summary>
    /// 屏幕外不显示
    /// </summary>
    public bool m_bDontShowOffscreen = true;

    /// <summary>
    /// 是否是KOTH对象
    /// </summary>
    private bool m_bIsKOTHObject;

    /// <summary>
    /// KOTH区域的相关ID
    /// </summary>
    private string m_sParentZoneId;


    /// <summary>
    /// The three flags are set before Initialize runs, and the tile is claimed only after it, using
    /// the position at that moment.
    /// </summary>
    private void Start()
    {
        // 如果玩家不能攻击，则使用哈希表
        m_bUseHashMap = !m_playerAttackable;

        // 不需要门票
        m_bNeedsTicket = false;

        m_bNoOffscreenPointer = m_bDontShowOffscreen;

        // 初始化
        Initialize();
        if (m_bUseHashMap)
        {
            // Only non-attackable objects take a tile here; attackable ones leave the tile map
            // alone.
            TakeTilePositionIfAvailable(GetPosition());
        }
    }

    public override void Update()
    {
        // 如果y轴小于-100，则自身销毁
        if (m_MyTransform.position.y < -100)
        {
            // Objects that fell out of the arena remove themselves.
            DestroyObject(this);
            return;
        }

        // 到时间后应用定时伤害
        if (m_iTimedDamageAmount != 0 && m_fTimeToApplyDamage < Time.time)
        {
            // A null attacker is passed because timed damage has no source figure at this point.
            TakeDamage(m_iTimedDamageAmount, null);

            // Cleared after use so the damage is applied only once, and the next SetDamageTimer
            // starts a fresh delay.
            m_iTimedDamageAmount = 0;
            m_fTimeToApplyDamage = 0;
        }

        // Skipped on the frame the object removes itself, because of the early return above.
        base.Update();
    }

    public override float GetBaseSpeed()
    {
        // Objects never move on their own.
        return 0;
    }

    public override bool IsFigure()
    {
        // 它不是一个角色
        return false;
    }

    public override bool PlayerAttackable()
    {
        // 玩家是否能攻击
        return m_playerAttackable;
    }

    /// <summary>
    /// The base KO is always called with false, so this override alone decides whether the
    /// GameObject is destroyed. The steps run in a fixed order: explode, send the name, base KO,
    /// activate, destroy.
    /// </summary>
    protected override void KO(GameObject goAttacker, bool bRemoveFigure = true)
    {
        // Fetched before KO, the explosion and the base KO run, and activated afterwards.
        Activatable activate = gameObject.GetComponent<Activatable>();

        // 释放爆炸的功能
        BroadcastMessage("Explode");

        // 释放销毁对象的消息
        DestroyObjectObj.SendData(gameObject.name);

        // 基类KO状态
        base.KO(goAttacker, false);

        // 如果Activatable组件不为空，则激活之
        if (activate != null)
        {
            // This still runs on a live object, because the Destroy call below is only carried out
            // later, as Unity does for Destroy.
            activate.Activate();
        }

        // 摧毁自身
        if (bRemoveFigure)
        {
            Destroy(this.gameObject);
        }
    }

    // 当碰撞体进入时的回调
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == null) return;

        // The AI component is looked up on the object returned by Utils.GetParent, not on the
        // collider's own GameObject.
        GameObject goAttacker = Utils.GetParent(other.gameObject);

        // 碰撞对象的AI
        AI_Base attacker = goAttacker.GetComponent<AI_Base>();

        // 碰撞对象为空，或者碰撞对象和自己都不在屏幕内，或者碰撞对象是强制移动对象，则函数返回
        if (attacker == null || (!attacker.IsOnscreen && !this.IsOnscreen) || attacker.ForcedMove)
        {
            return;
        }

        // Normalized, so the dot product below is the cosine of the angle. A figure facing the
        // object head-on gives 1 and passes; one facing sideways gives 0 and is ignored.
        Vector3 vectTarget = GetPosition() - goAttacker.transform.position;
        vectTarget.Normalize();

        Vector3 vectFacing = goAttacker.transform.forward;

        float fDot = Vector3.Dot(vectFacing, vectTarget);
        // Only reacts to figures facing roughly toward the object, within about 60 degrees.
        if (fDot < 0.5f)
        {
            // 不面向
            return;
        }

        // 如果碰撞对象已经以自己为攻击目标，则函数返回
        if (attacker.GetAttackTarget() == m_myGameObject) return;

        // 判断碰撞对象的位置
        bool bMove = false;

        // These are the tile indexes of this object, the figure, and the figure's destination, in
        // that order.
        int iMyX, iMyY, iEnemyX, iEnemyY, iTargetX, iTargetY;

        GetTileIndexes(m_MyTransform.position, out iMyX, out iMyY);
        GetTileIndexes(attacker.GetPosition(), out iEnemyX, out iEnemyY);
        GetTileIndexes(attacker.GetTargetDestination(), out iTargetX, out iTargetY);
        // A figure whose destination is this object's tile gets retargeted onto it (villains) or
        // stopped.
        if (GetTileCenterIndex(attacker.GetTargetDestination()) == GetTileCenterIndex(m_MyTransform.position))
        {
            // 如果自己是反派角色，则
            if (IsVillain())
            {
                // 设置碰撞对象改变自己的攻击对象
                attacker.SetAttackTarget(m_myGameObject);
            }
            else
            {
                // 否则碰撞对象停止移动
                attacker.StopNavMovement();
            }

            return;
        }

        // This is the figure's offset from the reference tile. The branch table below handles only
        // offsets of -1, 0 or 1 on each axis, so a figure at the tile south-west of the object
        // gives (-1, -1).
        int iXDiff = (iEnemyX - iMyX);
        int iYDiff = (iEnemyY - iMyY);

        // When the figure stands on this object's tile, a point two units behind it is used as the
        // reference, and the push is shortened later.
        if (iXDiff == 0 && iYDiff == 0)
        {
            Vector3 enemyForwardPos = attacker.GetGameObject().transform.forward;

            if (enemyForwardPos.sqrMagnitude == 0)
            {
                // 如果方向向量为0
                return;
            }

            bMove = true;

            // 获取碰撞对象的位置
            GetTileIndexes(attacker.GetPosition() - (enemyForwardPos * 2), out iMyX, out iMyY);
            // iMyX/iMyY now hold the tile behind the figure, so both offsets are measured from
            // there and not from the object's tile.
            iXDiff = (iEnemyX - iMyX);
            iYDiff = (iEnemyY - iMyY);
        }

        // 碰撞对象期望坐标与自身坐标之差
        int iMyDiffX = iTargetX - iMyX;
        // This is the destination's offset from the reference tile, used to choose which side the
        // figure passes on.
        int iMyDiffY = iTargetY - iMyY;

        // When the figure's target tile equals the reference tile, a point two units away from the
        // destination is used instead.
        if (iMyDiffX == 0 && iMyDiffY == 0)
        {
            // 当下坐标与期望坐标相同，则
            Vector3 vectAway = m_MyTransform.position - attacker.GetTargetDestination();
            // A zero vector is skipped, because it cannot be normalized; the zero offset then
            // stays and falls to the random choices below.
            if (vectAway.sqrMagnitude != 0)
            {
                vectAway.Normalize();
                GetTileIndexes(m_MyTransform.position + (vectAway * 2), out iTargetX, out iTargetY);
                iMyDiffX = iTargetX - iMyX;
                iMyDiffY = iTargetY - iMyY;
            }
        }

        // 根据勾股定理，判断距离
        int iReduction = (int)(Mathf.Sqrt(iMyDiffX * iMyDiffX + iMyDiffY * iMyDiffY));
        // This squashes the offset to a unit-like integer step, with truncating division. (3, 1)
        // gives reduction 3 and becomes (1, 0); (2, 2) gives 2 and becomes (1, 1); (1, 1) gives 1
        // and is left alone.
        if (iReduction > 1)
        {
            iMyDiffX /= iReduction;
            iMyDiffY /= iReduction;
        }

        // This step in tiles is added to the figure's tile to get its detour position.
        int iXMove = 0;
        int iYMove = 0;

        // 对碰撞对象的期望坐标已经自身目前的坐标，进行判断，来确定位移的参数
        if (iXDiff == -1 && iYDiff == -1)
        {
            // For a diagonal corner, the figure moves two tiles along one axis, to the
            // neighbouring corner. For example, a destination offset of (1, 0) gives iXMove = 2 in
            // both random branches, moving the figure from (-1, -1) to (1, -1).
            if (Random.value < 0.5f)
            {
                if (iMyDiffX == 1)
                {
                    iXMove = 2;
                }
                else
                {
                    iYMove = 2;
                }
            }
            else
            {
                if (iMyDiffY == 1)
                {
                    iYMove = 2;
                }
                else
                {
                    iXMove = 2;
                }
            }
        }
        else if (iXDiff == 0 && iYDiff == -1)
        {
            // For a figure directly south, it sidesteps one tile toward the destination's x side.
            // When the destination lies straight ahead on x, the side is a coin flip.
            if (iMyDiffX == 1 || (iMyDiffX == 0 && Random.value < 0.5f))
            {
                iXMove = 1;
            }
            else
            {
                iXMove = -1;
            }
        }
        else if (iXDiff == 1 && iYDiff == -1)
        {
            if (Random.value < 0.5f)
            {
                if (iMyDiffX == -1)
                {
                    iXMove = -2;
                }
                else
                {
                    iYMove = 2;
                }
            }
            else
            {
                if (iMyDiffY == 1)
                {
                    iYMove = 2;
                }
                else
                {
                    iXMove = -2;
                }
            }
        }
        else if (iXDiff == 1 && iYDiff == 0)
        {
            if (iMyDiffY == 1 || (iMyDiffY == 0 && Random.value < 0.5f))
            {
                iYMove = 1;
            }
            else
            {
                iYMove = -1;
            }
        }
        else if (iXDiff == 1 && iYDiff == 1)
        {
            // This is the north-east corner, mirrored from the south-west case: every move here is
            // negative.
            if (Random.value < 0.5f)
            {
                if (iMyDiffX == -1)
                {
                    iXMove = -2;
                }
                else
                {
                    iYMove = -2;
                }
            }
            else
            {
                if (iMyDiffY == -1)
                {
                    iYMove = -2;
                }
                else
                {
                    iXMove = -2;
                }
            }
        }
        else if (iXDiff == 0 && iYDiff == 1)
        {
            if (iMyDiffX == -1 || (iMyDiffX == 0 && Random.value < 0.5f))
            {
                iXMove = -1;
            }
            else
            {
                iXMove = 1;
            }
        }
        else if (iXDiff == -1 && iYDiff == 1)
        {
            if (Random.value < 0.5f)
            {
                if (iMyDiffY == -1)
                {
                    iYMove = -2;
                }
                else
                {
                    iXMove = 2;
                }
            }
            else
            {
                if (iMyDiffX == 1)
                {
                    iXMove = 2;
                }
                else
                {
                    iYMove = -2;
                }
            }
        }
        else if (iXDiff == -1 && iYDiff == 0)
        {
            if (iMyDiffY == -1 || (iMyDiffY == 0 && Random.value < 0.5f))
            {
                iYMove = -1;
            }
            else
            {
                iYMove = 1;
            }
        }
        else
        {
            // Any other offset leaves both moves at zero, so the detour tile below is the figure's
            // own tile.
            Debug.LogWarning("???? " + iXDiff + ", " + iYDiff);
        }

        // For the same-tile case, two-tile steps are cut to one.
        if (bMove)
        {
            // Two-tile steps become one-tile steps, for example 2 to 1 and -2 to -1; steps of 1, 0
            // and -1 are kept.
            if (iXMove > 1)
            {
                --iXMove;
            }
            else if (iXMove < -1)
            {
                ++iXMove;
            }

            if (iYMove > 1)
            {
                --iYMove;
            }
            else if (iYMove < -1)
            {
                ++iYMove;
            }
        }

        // 坐标位移
        Vector3 vTargetPos = Utils.GetTilePosition(iEnemyX + iXMove, iEnemyY + iYMove);

        // bTooHigh is set only if the tile was not occupied, because of short-circuiting. It marks
        // a tile more than 0.5 above the figure, and SetTempMovementPosition is tried only when
        // both earlier checks pass.
        bool bTooHigh = false;

        // 如果碰撞对象无法移动到该位置，则
        if (attacker.IsTileOccupied(vTargetPos) ||
            (bTooHigh = vTargetPos.y > attacker.GetPosition().y + 0.5f) ||
            !attacker.SetTempMovementPosition(vTargetPos))
        {
            // 如果位移不大于1，则尝试反方向
            if (iXMove <= 1 && iYMove <= 1)
            {
                // 反方向的位置
                vTargetPos = Utils.GetTilePosition(iEnemyX - iXMove, iEnemyY - iYMove);
                // A dot product below -0.75 means the opposite tile is more than about 139 degrees
                // from the figure's facing direction.
                Vector3 vToTarget = vTargetPos - attacker.GetPosition();
                vToTarget.Normalize();

                float fDot2 = Vector3.Dot(vToTarget, vectFacing);
                // When the opposite tile lies almost directly behind the figure, it is stopped at
                // its tile center instead.
                if (fDot2 < -0.75f)
                {
                    // Stopping at the centre keeps the figure from being sent backward.
                    attacker.SetTempMovementPosition(
                        GetTileCenterPosition(attacker.GetPosition())
                    );
                }
                else if (IsTileOccupied(vTargetPos)
                    || !attacker.SetTempMovementPosition(vTargetPos))
                {
                    // 如果碰撞对象为反派角色
                    if (attacker.IsVillain())
                    {
                        // 改变攻击目标
                        attacker.SetAttackTarget(m_myGameObject);
                    }
                    else if (bTooHigh)
                    {
                        // 移动到原目标位置
                        attacker.SetTempMovementPosition(
                            Utils.GetTilePosition(iEnemyX + iXMove, iEnemyY + iYMove)
                        );
                    }
                    else
                    {
                        // 移动到当前格子的中心点
                        attacker.SetTempMovementPosition(
                            GetTileCenterPosition(attacker.GetPosition())
                        );
                    }
                }
            }
            else
            {
                // 如果碰撞对象为反派角色且在屏幕内，则
                if (attacker.IsVillain() && attacker.IsOnscreen)
                {
                    // 设置目标为自己
                    attacker.SetAttackTarget(m_myGameObject);
                }
            }
        }

        // Always marks the figure as hindered, whichever branch ran.
        attacker.SetHindering();
    }

    public override void SetDamageTimer(int iDmgAmt, float fTimeDelay)
    {
        // Only the first pending hit sets the time; further hits add to the amount without
        // delaying it.
        if (m_iTimedDamageAmount == 0)
        {
            // 应用伤害
            m_fTimeToApplyDamage = Time.time + fTimeDelay;
        }
        // Hits add up while a timer is pending. For example, (10, 2) at time 5 is due at 7, and a
        // later (5, 10) at time 6 makes it 15, still due at 7.
        m_iTimedDamageAmount += iDmgAmt;
    }

    /// <summary>
    /// Calling this turns on KOTH reporting in TakeDamage for the rest of the object's life, with
    /// sId sent as the zone id.
    /// </summary>
    public void SetKOTHParentId(string sId)
    {
        m_sParentZoneId = sId;
        m_bIsKOTHObject = true;
    }

    public override bool TakeDamage(int iDmgAmt, GameObject goAttacker)
    {
        // 如果是KOTH对象，则
        if (m_bIsKOTHObject)
        {
            // 发送受到攻击的对象
            KOTHObj.SendData(m_sParentZoneId, 0, true);
        }

        // The report is sent before the damage, whatever the base result, and that result is
        // returned unchanged.
        return base.TakeDamage(iDmgAmt, goAttacker);
    }
}
