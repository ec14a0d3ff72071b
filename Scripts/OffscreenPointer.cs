/*
 * Keeps a GUI text and a UI arrow marker pointed at a target transform, pinned to the screen edge
 * while the target is off screen. Each Update maps the target into viewport space through the
 * camera cached in Start, so Start must run first. It then tests the result against thin border
 * margins and picks either an off-screen sentinel or a point clamped to the edge. SetRotation
 * picks the arrow angle, and Update eases the arrow toward it over several frames. The arrow is
 * spawned from IngameUI on first use and removed again in OnDestroy.
 */
using UnityEngine;

[RequireComponent (typeof(GUIText))]
public class OffscreenPointer : MonoBehaviour
{
    /// <summary>
    /// Added in camera space before projection in clamped mode, and in world space otherwise.
    /// </summary>
    public Vector3 m_positionOffset = Vector3.up;
    public bool m_bClampToScreen = true;
    public bool m_bIgnoreOnscreen = true;
    public Transform m_myTarget;
    /// <summary>
    /// Border margins are in viewport units, where 0..1 spans the screen, so 0.001 is a sliver. A
    /// point inside the margins counts as lying on that edge.
    /// </summary>
    private float m_fTopBorder = 0.001f;
    private float m_fBottomBorder = 0.001f;
    private float m_fRightBorder = 0.001f;
    private float m_fLeftBorder = 0.001f;
    public bool m_bUseMainCamera = true;
    public Camera m_cameraToUse;
    public bool m_bHideText = true;

    /// <summary>
    /// Scales the Lerp factor. At 60 fps the factor is 4/60, about 0.067, so each frame closes
    /// roughly 7% of the remaining angle.
    /// </summary>
    public float m_fRotationSpeed = 4f;

    private GameObject m_goUiMarker = null;
    public MarkerType m_markerType = MarkerType.MINION;
    public enum MarkerType
    {
        PLAYER,
        ALLY,
        MINION,
        BOSS,
        POWERUP,
        OBJECT
    };

    private Camera m_camera;
    private Transform m_myTransform;
    private Transform m_cameraTransform;

    private Transform m_arrowTransform;

    private GUIText m_textPointer;
    /// <summary>
    /// Counts frames with no target. The object is destroyed on the third such frame.
    /// </summary>
    private int iFailCount = 0;

    void Start()
    {
        m_myTransform = transform;
        if (m_bUseMainCamera)
        {
            m_camera = Camera.main;
        }
        else
        {
            m_camera = m_cameraToUse;
        }
        // Cached once, so a camera chosen later is not picked up.
        m_cameraTransform = m_camera.transform;
    }

    // called with every frame
    void Update()
    {
        // keep GUI element on screen
        if (m_bClampToScreen)
        {
            // if target not alive => destroy
            if (!m_myTarget)
            {
                // Gives the target two frames of grace: the count reaches 1, then 2, and on
                // reaching 3 the pointer destroys itself.
                iFailCount++;
                if (iFailCount > 2)
                {
                    Destroy(gameObject);
                    return;
                }
                else
                {
                    return;
                }
            }

            // position relative to camera
            Vector3 relativePosition = m_cameraTransform.InverseTransformPoint(m_myTarget.position);

            // target behind the camera?
            relativePosition.z = Mathf.Max(relativePosition.z, 1.0f);

            // calculate viewport-point from relative position
            m_myTransform.position = m_camera.WorldToViewportPoint(
                m_cameraTransform.TransformPoint(relativePosition + m_positionOffset)
            );

            // The projection above clamps camera-space z to at least 1. A target behind the camera
            // is therefore pushed in front while its x/y side is kept. Each coordinate equals its
            // clamped value only when it lies inside [border, 1 - border]. If both do, the target
            // is on screen and the marker gets (-1,-1,0), outside the viewport. Otherwise it gets
            // the clamped edge point; for example x=1.3, y=0.5 gives (0.999, 0.5, z).
            Vector3 vViewportPos;
            if (m_myTransform.position.x == Mathf.Clamp(m_myTransform.position.x,
                                                        m_fLeftBorder,
                                                        1.0f - m_fRightBorder))
            {
                if (m_myTransform.position.y == Mathf.Clamp(m_myTransform.position.y,
                                                            m_fBottomBorder,
                                                            1.0f - m_fTopBorder))
                {
                    vViewportPos = new Vector3(-1, -1, 0);
                }
                else
                {
                    vViewportPos = new Vector3(Mathf.Clamp(m_myTransform.position.x,
                                                        m_fLeftBorder,
                                                        1.0f - m_fRightBorder),
                                                Mathf.Clamp(m_myTransform.position.y,
                                                            m_fBottomBorder,
                                                            1.0f - m_fTopBorder),
                                                m_myTransform.position.z);
                }
            }
            else
            {
                vViewportPos = new Vector3(Mathf.Clamp(m_myTransform.position.x,
                                                        m_fLeftBorder,
                                                        1.0f - m_fRightBorder),
                                                Mathf.Clamp(m_myTransform.position.y,
                                                            m_fBottomBorder,
                                                            1.0f - m_fTopBorder),
                                                m_myTransform.position.z);
            }
            // Uses the unclamped position, so a point past the right border still reads as right.
            SetRotation(m_myTransform.position);

            // GetMyArrow spawns the marker on its first call once IngameUI exists, and returns
            // null until then.
            if (IngameUI.Instance && GetMyArrow())
            {
                IngameUI.Instance.PositionOffScreenMarker(GetMyArrow(), vViewportPos);

                if (m_bUpdateRotation)
                {
                    GetMyArrow().transform.localRotation = Quaternion.Lerp(GetMyArrowTransform().localRotation,
                                                         m_qMarkerRotation,
                                                         Time.deltaTime * m_fRotationSpeed);

                    // Unity's Quaternion equality allows tiny differences, so the flag clears once
                    // the Lerp has converged and easing stops.
                    if (m_qMarkerRotation == GetMyArrowTransform().localRotation)
                    {
                        m_bUpdateRotation = false;
                    }
                }

            }

            // When m_bHideText is set, the GUIText is parked at (-1,0,-1), outside the viewport,
            // so only the arrow is visible.
            if (m_bHideText)
            {
                m_myTransform.position = new Vector3(-1, 0, -1);
            }
            else
            {
                m_myTransform.position = vViewportPos;
            }

        }
        else
        {
            // calculate viewport-point from relative position
            m_myTransform.position = m_camera.WorldToViewportPoint(
                m_myTarget.position + m_positionOffset
            );
        }
    }

    public void OnDestroy()
    {
        // Only removes a marker that was actually spawned.
        if (IngameUI.Instance && m_goUiMarker != null)
        {
            IngameUI.Instance.RemoveOffScreenMarker(m_goUiMarker);
        }
    }

    /// <summary>
    /// Target rotation for the arrow. The flag tells Update to keep easing toward it.
    /// </summary>
    Quaternion m_qMarkerRotation;
    bool m_bUpdateRotation = false;

    /// <summary>
    /// Turns the edge or corner that the viewport point lies beyond into a z angle in 45-degree
    /// steps. Right is 270, with corners 315 and 225. Left is 90, with corners 45 and 135. Bottom
    /// is 180. The top edge and on-screen points stay at 0, the default up. A new target is stored,
    /// and easing restarts, only when the chosen angle differs from the compared value.
    /// </summary>
    void SetRotation(Vector3 vViewportPos)
    {
        float fRotate = 0;
        if (vViewportPos.x >= 1 - m_fRightBorder)
        {
            if (vViewportPos.y >= 1 - m_fTopBorder)
            {
                // right up 
                fRotate = 315;
            }
            else if (vViewportPos.y <= m_fBottomBorder)
            {
                //ri Down
                fRotate = 225;
            }
            else
            {
                // right
                fRotate = 270;
            }
        }
        else if (vViewportPos.x <= m_fLeftBorder)
        {
            if (vViewportPos.y >= 1 - m_fTopBorder)
            {
                // left up 
                fRotate = 45;
            }
            else if (vViewportPos.y <= m_fBottomBorder)
            {
                //left Down
                fRotate = 135;
            }
            else
            {
                // left
                fRotate = 90;
            }
        }
        else if (vViewportPos.y <= m_fBottomBorder)
        {
            // Bottom
            fRotate = 180;
        }
        // else up - no need cause up is default
        if (fRotate != m_qMarkerRotation.z)
        {
            m_qMarkerRotation = Quaternion.Euler(0, 0, fRotate);
            m_bUpdateRotation = true;
        }
    }


    public string Text
    {
        get
        {
            // Without a GUIText the getter returns an empty string and the setter does nothing.
            return GetTextPointer() ? GetTextPointer().text : string.Empty;
        }
        set
        {
            if (GetTextPointer())
            {
                GetTextPointer().text = value;
            }
        }
    }

    /// <summary>
    /// Caches the GetComponent lookup after the first call that finds one.
    /// </summary>
    private GUIText GetTextPointer()
    {
        if (m_textPointer == null)
        {
            m_textPointer = gameObject.GetComponent<GUIText>();
        }

        return m_textPointer;
    }


    private GameObject GetMyArrow()
    {
        if (m_goUiMarker == null && IngameUI.Instance)
        {
            // OBJECT markers pass "sat_icon" as the second argument; all other types pass null.
            m_goUiMarker = IngameUI.Instance.SpawnOffScreenMarker(SelectMarkerName(m_markerType), m_markerType == MarkerType.OBJECT ? "sat_icon" : null);
        }

        return m_goUiMarker;
    }

    private Transform GetMyArrowTransform()
    {
        if (m_arrowTransform == null && GetMyArrow() != null)
        {
            m_arrowTransform = GetMyArrow().transform;
        }

        return m_arrowTransform;
    }

    /// <summary>
    /// MINION and BOSS get the red arrow name; PLAYER, ALLY, POWERUP and OBJECT get the green one.
    /// </summary>
    private string SelectMarkerName(MarkerType iType)
    {
        string sMarkerName = string.Empty;

        switch (iType)
        {
            case MarkerType.MINION:
            case MarkerType.BOSS:
                // Red arrow
                sMarkerName = "arrow_red_small";
                break;
            case MarkerType.PLAYER:
            case MarkerType.ALLY:
            case MarkerType.POWERUP:
            case MarkerType.OBJECT:
                // Green arrow
                sMarkerName = "arrow_green_small";
                break;
        }

        return sMarkerName;
    }


}
