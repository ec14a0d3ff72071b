/*
 * Sinks loot at a fixed speed once Falling is set, starting after a one-second pause. Each frame
 * it lowers the transform. It destroys the whole loot parent below a height of -20. When a target
 * height is set, it removes only this component on reaching that height, so the loot stops there.
 */
using UnityEngine;

public class FallingLoot : MonoBehaviour {

    private Transform m_MyTransform;
    private float m_fFallSpeed = 10.0f;
    private float m_fPause = 1.0f;
    private bool m_bFalling = false;
    private bool m_bUseTargetHeight = false;
    private float m_fTargetHeight = 0.0f;

    void Awake() {
        m_MyTransform = transform;
    }

    // Update is called once per frame
    void Update() {
        if (!m_bFalling)
            return;

        // The pause counts down only while falling is enabled, so the delay starts when Falling is
        // set.
        m_fPause -= Time.deltaTime;

        if (m_fPause > 0.0f)
            return;

        ApplyGravity(Time.deltaTime);
        DestroyIfNeeded();
    }

    void ApplyGravity(float fDeltaTime) {
        Vector3 vPos = m_MyTransform.position;
        // At the default 10 units per second and 60 frames per second, the object drops about 0.17
        // units per frame.
        float fOffset = m_fFallSpeed * fDeltaTime;
        vPos.y -= fOffset;
        m_MyTransform.position = vPos;
    }

    void DestroyIfNeeded() {
        if (m_MyTransform.position.y <= -20.0f) {
            Destroy(Utils.GetParent(this.gameObject));
        }
        if (m_bUseTargetHeight) {
            if (m_MyTransform.position.y <= m_fTargetHeight) {
                // Only this component is destroyed, so the loot stays at its current height.
                Destroy(this);
            }
        }
    }

    public bool UseTargetHeight {
        get { return m_bUseTargetHeight; }
        set { m_bUseTargetHeight = value; }
    }

    public float TargetHeight {
        get { return m_fTargetHeight; }
        set { m_fTargetHeight = value; }
    }

    public bool Falling {
        get {
            return m_bFalling;
        }
        set {
            m_bFalling = value;
        }
    }
}
