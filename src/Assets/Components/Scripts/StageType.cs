using UnityEngine;

public enum StageType
{
    Normal = 0,
    NormalHunter,
    TimeAttack,
    TimeAttackHunter,
}
