/*
 * Marks a spawn point in the scene. It draws editor gizmos, supplies a start position and
 * rotation, and can measure how far open space reaches around it. GenerateBounds casts one
 * horizontal ray per degree against physics layer 13 and stores the hit distances. GetBound then
 * blends the two nearest samples for any direction. The gizmo pass calls GenerateBounds whenever
 * m_bShowRangeMap is set. IsUsed and PrefabName only hold state for other code.
 */
using UnityEngine;





    public class OrbitPoint : MonoBehaviour
    {
		
		public bool m_bSpawnAtCenter = true;
		public float m_fSquareSize = 2.5f;
        public float m_fArrowLength = 1.5f;
        public float m_fDrawX = 1.5f;
        public float m_fDrawY = 1.5f;
        public float m_fDrawZ = 1.5f;
		public bool m_bIsPlayerStart = false;
		public bool m_bSnapToGround = false;
		public int m_iUseOrder = 0;
		public string m_sPrefabName;
        public bool m_bShowRangeMap = false;
        public string m_sIconName;

        private bool m_bIsUsed = false;

        private Vector3 m_tempPos;

        /// <summary>
        /// Stays false until GenerateBounds runs; until then GetBound returns 0.
        /// </summary>
        private bool m_bBoundsValid = false;
        private float[] m_fBounds = null;
		
		void OnDrawGizmos()
		{
            Vector3 myPos = this.transform.position;
			myPos.x -= m_fSquareSize/2;
			myPos.z -= m_fSquareSize/2;			
			Gizmos.color = Color.yellow;
			if(m_bIsPlayerStart)
			{
				Gizmos.color = Color.white;
			}
            // The drawn arrow is three times the configured length.
            float fArrowLength = m_fArrowLength * 3;
            Gizmos.DrawWireCube(this.transform.position, new Vector3(m_fDrawX, m_fDrawY, m_fDrawZ));

            if (m_sIconName != null && m_sIconName.Length > 0)
            {
                Gizmos.DrawIcon(this.transform.position, m_sIconName, true);
            }

            // Draws the shaft, then two head strokes to the tip. Each stroke starts 20% of the
            // length to one side and 80% of the way along.
            Gizmos.DrawLine(this.transform.position, this.transform.position + (this.transform.forward * fArrowLength));
            // Front left drawing
            m_tempPos = this.transform.position + (this.transform.right * fArrowLength * .2f);
            m_tempPos = m_tempPos + (this.transform.forward * fArrowLength * .8f);
            Gizmos.DrawLine(m_tempPos, this.transform.position + (this.transform.forward * fArrowLength));

            // Front right
            m_tempPos = this.transform.position - (this.transform.right * fArrowLength * .2f);
            m_tempPos = m_tempPos + (this.transform.forward * fArrowLength * .8f);
            Gizmos.DrawLine(m_tempPos, this.transform.position + (this.transform.forward * fArrowLength));

            if (m_bShowRangeMap)
            {
                // Runs all 360 raycasts again on every gizmo draw.
                GenerateBounds();

                // Draws every second sample, scaled by its distance along that heading.
                for (int i = 0; i < 360; i += 2)
                {
                    Gizmos.DrawLine(this.transform.position,
                        this.transform.position + (new Vector3(m_fBounds[i] * Mathf.Cos(i / 180f * Mathf.PI),
                                                   0,
                                                    m_fBounds[i] * Mathf.Sin(i / 180f * Mathf.PI))));
                }

            }

		}
		
		/// <summary>
		/// Y is a fixed 0.6 when snapping to ground. Otherwise it is the bottom of the draw box;
		/// for example y=3 with m_fDrawY 1.5 gives 2.25. Off-center spawns move half the square
		/// size along +x and +z, so 1.25 each for size 2.5.
		/// </summary>
		public Vector3 GetStartLoc()
		{
			float dX = this.transform.position.x;
			float dY = .6f;
			float dZ = this.transform.position.z;
			if(!m_bSnapToGround)
			{
				dY = this.transform.position.y - (m_fDrawY/2);
			}
			if(!m_bSpawnAtCenter)
			{
				dX = dX + (m_fSquareSize/2);
				dZ = dZ + (m_fSquareSize/2);
			}
			
			return new Vector3(dX,dY,dZ);
		}
		
		public Quaternion GetStartRotation()
		{
			return this.transform.rotation;
		}

        public void GenerateBounds()
        {
            float fAngle;
            int i;

            // Only colliders on layer 13 can stop the rays.
            int layerMask = 1 << 13;

            m_fBounds = new float[360];

            RaycastHit hitTest;

            for (i = 0; i < 360; i++)
            {

                // Sample i is i degrees in the XZ plane, with direction (cos, 0, sin). 0 points
                // along +x and 90 along +z.
                fAngle = i * Mathf.PI / 180;

                Ray theRay = new Ray(this.transform.position, new Vector3(Mathf.Cos(fAngle), 0, Mathf.Sin(fAngle)));

                if (Physics.Raycast(theRay, out hitTest, 1000000000000000, layerMask))
                {
                    m_fBounds[i] = hitTest.distance;
                }
                else
                {
                    // A miss stores the same huge value used as the ray length, so that heading
                    // reads as effectively unbounded.
                    m_fBounds[i] = 1000000000000000;
                }
            }

            m_bBoundsValid = true;

        }

        public float GetBound(float dirX, float dirZ)
        {
            if (!m_bBoundsValid)
            {
                return 0;
            }

            // Atan2 gives degrees in (-180, 180]; the adjustments below move this into [0, 360).
            float theAngle = (Mathf.Atan2(dirZ, dirX) * 180 / Mathf.PI);

            if (theAngle < 0)
            {
                theAngle += 360;
            }

            if (theAngle >= 360)
            {
                theAngle -= 360;
            }

            // The fractional part weights the higher sample. A heading of 45.25 gives 0.75*b[45] +
            // 0.25*b[46]. A heading of 359.5 blends b[359] and b[0] equally because the index
            // wraps.
            int rightIndex = (int)(theAngle);
            int leftIndex = rightIndex + 1;

            if (leftIndex > 359)
            {
                leftIndex = 0;
            }

            float rightWeight = theAngle - rightIndex;
            float leftWeight = 1.0f - rightWeight;

            float retVal = (m_fBounds[rightIndex] * leftWeight + m_fBounds[leftIndex] * rightWeight);

            return retVal;


        }

        public bool IsUsed
        {
            get { return m_bIsUsed; }
            set { m_bIsUsed = value; }
        }

        public string PrefabName
        {
            get { return m_sPrefabName; }
            set { m_sPrefabName = value; }
        }


    }
