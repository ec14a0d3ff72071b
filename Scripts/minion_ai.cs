/*
 * Controls an enemy minion on top of AI_Base by choosing whom it attacks and where it moves. By
 * default it targets the player. It switches to whoever attacked it, and in king-of-the-hill mode
 * it can switch to the crate event object. On start it schedules a staggered periodic check and
 * tries a short step forward; AttemptToMove then re-paths toward the attacker or target each time
 * that check time passes. Damage, missed attacks and failed attacks update m_goMyAttacker and
 * m_bChangeTarget, and GetAttackTarget reads them.
 */
using UnityEngine;

public sealed class minion_ai : AI_Base
{
    const float PLAYER_POS_CHECK_DELAY = 0.85f;
    /// <summary>
    /// Game time of the next re-path check. It is advanced by a fixed delay, not reset from the
    /// current time.
    /// </summary>
    float m_NextPlayerPositionCheck;
    /// <summary>
    /// Stays true until a forward step has actually started moving, so GetAttackTarget keeps
    /// retrying the step.
    /// </summary>
    bool m_bStepForward = true;
    bool m_bBoss;
    /// <summary>
    /// Set by ChangeAttackTargetType and NoDamageToTarget, and cleared after GetAttackTarget
    /// re-picks the target once.
    /// </summary>
    bool m_bChangeTarget;
    public string m_SpawnMessage;
    public string m_SpawnImage;

    public enum AttackTargetType
    {
        ATT_PLAYER,             // 玩家
        ATT_KOTH_OBJECT         // KOTH对象
    }
    AttackTargetType m_eAttackTargetType = AttackTargetType.ATT_PLAYER;

    public override void Start()
    {
        // The first check falls between 0.425 and 0.925 seconds after start, which spreads out the
        // checks of minions started in the same frame.
        m_NextPlayerPositionCheck = Time.time + (PLAYER_POS_CHECK_DELAY / 2f) + Random.Range(0f, 0.5f);
        base.Start();

        StepForward();
    }

    void StepForward()
    {
        // 向前一步
        Vector3 targetPos = GetTileCenterPosition(
            base.transform.position + base.transform.forward * m_fTileSize * 2f
        );
        // The step aims two tiles ahead and falls back to one tile when the farther tile is taken.
        if (IsTileOccupied(targetPos))
        {
            // 如果那里有人，就移动一步
            targetPos = GetTileCenterPosition(
                base.transform.position + base.transform.forward * m_fTileSize
            );
        }
        // If no destination is set, m_bStepForward stays true and the step is retried later.
        if (!SetDestinationIfAvailable(targetPos)) return;

        // The flag is cleared only once movement has really begun, and the move is marked as
        // forced.
        if (IsMoving)
        {
            m_bForcedMove = true;
            m_bStepForward = false;
        }
    }

    protected override bool AttemptToMove()
    {
        bool bMoving = false;

        if (m_NextPlayerPositionCheck < Time.time)
        {
            // Because the delay is added to the old time, a long frame gap leaves the check in the
            // past, so it runs on consecutive calls until it catches up.
            m_NextPlayerPositionCheck += PLAYER_POS_CHECK_DELAY;
            if (m_goMyAttacker)
            {
                // When chasing an attacker, movement stops on failure only if there is no ranged
                // attack; a ranged minion keeps its current path.
                if (!AttemptToMoveToTarget(m_goMyAttacker) && m_bIsMoving && GetRangedAttack() == null)
                {
                    StopMoving();
                }
                if (m_debug) Debug.Log("AttemptToMove to attacker");
            }
            else
            {
                GameObject goPlayer = GetTargetPlayerObject();
                if (goPlayer && !AttemptToMoveToTarget(goPlayer) && m_bIsMoving)
                {
                    StopMoving();
                }
                if (m_debug) Debug.Log("AttemptToMove to player");
            }
        }
        else
        {
            if (Time.time - m_NextPlayerPositionCheck > PLAYER_POS_CHECK_DELAY)
            {
                Debug.Log("AttemptToMove error? " + (Time.time - m_NextPlayerPositionCheck));
            }
        }

        return bMoving;
    }

    GameObject GetTargetPlayerObject()
    {
        if (m_eAttackTargetType == AttackTargetType.ATT_KOTH_OBJECT)
        {
            // In crate mode an existing attacker is kept unless a target change was requested.
            if (m_goMyAttacker != null && !m_bChangeTarget)
            {
                // 如果被其他人攻击，则继续攻击该攻击者
                return m_goMyAttacker;
            }

            // 如果是KOTH任务
            KOTHCrateEvent koth =
                FindObjectOfType(typeof(KOTHCrateEvent)) as KOTHCrateEvent;          
            if (koth != null)
            {
                // 找到KOTH地图中生成的障碍物
                m_goMyAttacker = koth.gameObject;
                return m_goMyAttacker;
            }
        }

        // 获取玩家对象
        return GetPlayerObject();
    }

    protected override bool AllowedToChangeTarget()
    {
        // Crate mode locks the target against base-class target changes.
        return (m_eAttackTargetType != AttackTargetType.ATT_KOTH_OBJECT);
    }

    protected override GameObject GetMovementTarget()
    {
        // 一直以玩家为移动目标
        return GetPlayerObject();
    }

    protected override Transform GetAttackTargetTransform()
    {
        // 如果有攻击者
        if (m_goMyAttacker)
        {
            return m_goMyAttacker.transform;
        }

        // 攻击目标为玩家
        return GetPlayerTransform();
    }

    protected override void InvalidateTarget(GameObject goDeadGameObject)
    {
        // 取消攻击者尸体的攻击目标
        if (goDeadGameObject == m_goMyAttacker)
        {
            m_goMyAttacker = null;
        }

        // 如果移动的目标死亡，则停止移动
        if (goDeadGameObject == m_goMovingToBoxingTarget)
        {
            StopMoving();
        }
    }

    public override GameObject GetAttackTarget()
    {
        // 如果是初次攻击，则向目标移动一步
        if (m_bStepForward)
        {
            StepForward();
            // If the step just started moving, the minion picks no attack target on this call.
            if (!m_bStepForward)
            {
                return null;
            }
        }

        // 如果要改变攻击目标
        if (m_bChangeTarget)
        {
            // The new target follows the current target type, and clearing the flag limits the
            // re-pick to this one call.
            GameObject goTarget = GetTargetPlayerObject();
            m_bChangeTarget = false;
            return goTarget;
        }

        // 如果有攻击者
        if (m_goMyAttacker)
        {
            return m_goMyAttacker;
        }

        // 攻击玩家
        return GetPlayerObject();
    }

    protected override bool NeedToMove()
    {
        // 如果目标位置为0或者没有发出移动指令
        if (m_targetPosition.sqrMagnitude == 0 || !m_bIsMoving)
        {
            if (m_debug) Debug.Log("NeedToMove1 = true");
            return true;
        }

        // 靠近玩家
        Transform playerPlayerTrans = GetPlayerTransform();
        // With no player, or with the destination already next to the player, the minion moves
        // only if it has no destination.
        if (playerPlayerTrans == null)
        {
            return (!HasDestination());
        }
        else if (AreInAdjacentSquares(m_targetPosition, playerPlayerTrans.localPosition))
        {
            // 根据是否有目的地来判断是否需要移动
            return (!HasDestination());
        }
        else
        {
            if (m_debug) Debug.Log("NeedToMove3 = true");
            return true;
        }
    }

    public override bool ValidateNewBoxingPosition(Vector3 vNewPos,
                                                    Vector3 vEnemyPos,
                                                    out Vector3 vCompromisePos)
    {
        // For a boss whose new tile is taken, the code compares the enemy's distance to this
        // tile's center with its distance to this exact position. For example, with the enemy at
        // x=3, the minion at x=1.4 and the center at x=1.0, distances are 2 and 1.6, so the move
        // is rejected. Otherwise the minion settles on its tile center.
        if (IsBoss() && IsTileOccupied(vNewPos))
        {
            // 如果是boss，且新位置被占用，则
            Vector3 myCenterPos = GetTileCenterPosition(m_MyTransform.position);
            Vector3 VectToCenter = (vEnemyPos - myCenterPos);
            Vector3 VectMyPosition = (vEnemyPos - m_MyTransform.position);

            if (VectToCenter.sqrMagnitude > VectMyPosition.sqrMagnitude)
            {
                vCompromisePos = vNewPos;
                return false;
            }
            else
            {
                vCompromisePos = myCenterPos;
                return true;
            }
        }
        vCompromisePos = vNewPos;
        return true;
    }

    protected override void OnDamage(bool bFirstHit)
    {
        // 如果第一次被攻击，则提前刷新攻击判断
        if (bFirstHit)
        {
            // Putting the check time slightly in the past makes the next AttemptToMove re-path at
            // once.
            m_NextPlayerPositionCheck = Time.time - 0.01f;
        }
    }

    public void SetAttackTargetType(AttackTargetType eAttackTargetType)
    {
        m_eAttackTargetType = eAttackTargetType;
    }
    /// <summary>
    /// Unlike SetAttackTargetType, this also forces GetAttackTarget to re-pick.
    /// </summary>
    public void ChangeAttackTargetType(AttackTargetType eAttackTargetType)
    {
        m_eAttackTargetType = eAttackTargetType;
        m_bChangeTarget = true;
    }

    public override bool TakeDamage(int iDmgAmt, GameObject goAttacker)
    {
        // 如果没有攻击者，
        // 或者攻击者是可点击的对象，且随机值不大于96，则
        if (m_goMyAttacker == null ||
            (m_goMyAttacker.CompareTag("ClickableObject") && Random.Range(0, 100) <= 96))
        {
            // This branch runs with no current attacker, or when the current one is tagged
            // ClickableObject on 97 of 100 rolls (0 to 96).
            m_goMyAttacker = goAttacker;
        }
        else if (m_bIsMoving && goAttacker && goAttacker != m_goMyAttacker && Random.Range(0, 100) <= 96)
        {
            // 如果正在移动，且攻击者不是当前的攻击者，则
            // 判断攻击者所在的位置距离是否不大于1，如果是，则
            int iDist = Utils.GridDistanceBetween(
                m_MyTransform.position,
                goAttacker.transform.position
                );
            // A different attacker replaces the current one only while moving, on a 97 in 100
            // roll, and within one grid tile.
            if (iDist <= 1)
            {
                m_goMyAttacker = goAttacker;
            }
        }

        // 应用伤害
        bool bResult = base.TakeDamage(iDmgAmt, goAttacker);

        // 如果是boss，则
        if (IsBoss() && bResult)
        {
            // 击败boss的信息
            HeroBossDefeatObj.SendData(
                string.Empty, string.Empty,
                name
                );

            // 存档
            SurvivalProgress.BossDefeated();
        }

        // The base result is returned unchanged. When it is true for a boss, the defeat message
        // and progress save above run on every such call.
        return bResult;
    }

    protected override void NoDamageToTarget()
    {
        ArenaManager manager = Utils.GetArenaManager();
        // 如果攻击失败，且是KOTH模式，且随机值小于0.33，则改变攻击目标为KOTH障碍物
        if ((manager != null) && (manager.GetArenaType() == ArenaManager.ArenaType.KingOfTheHill) &&
            Random.value < 0.33f)
        {
            // In a king-of-the-hill arena, each attack that does no damage has a one in three
            // chance to turn the minion toward the crate.
            m_eAttackTargetType = AttackTargetType.ATT_KOTH_OBJECT;
            m_bChangeTarget = true;
        }
    }

    public override void AttackAgainstMeMissed(GameObject goMyAttacker)
    {
        if (m_debug) Debug.Log("Minion AttackAgainstMeMissed");
        // A miss sets the attacker on a one in two roll (0 or 1), and only when no attacker is
        // set.
        if (Random.Range(0, 2) == 0 && m_goMyAttacker == null)
        {
            m_goMyAttacker = goMyAttacker;
        }
    }

    public override bool IsVillain()
    {
        // 是反派角色
        return true;
    }

    public override bool IsBoss()
    {
        // 是否是boss了
        return m_bBoss;
    }

    public override void SetIsBoss()
    {
        // 被设置为boss了
        m_bBoss = true;
    }

    public string GetSpawnMessage()
    {
        // 获取生成消息
        return m_SpawnMessage;
    }
    public string GetSpawnImage()
    {
        // 获取生成图像
        return m_SpawnImage;
    }
}
