/*
 * Reports whether the owning figure is attacking, looking up its FigureBase once and returning
 * false when there is none.
 */
using UnityEngine;

public class AttackingBuff : SpecialPowerBase {
    private FigureBase fbMe;

    protected bool IsAttacking() {
        if (fbMe == null) {
            fbMe = GetComponent<FigureBase>();
        }
        if (fbMe) {
            return fbMe.IsAttacking;
        }
        return false;
    }
}
