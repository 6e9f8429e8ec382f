/*
 * A ray given by an origin point and a direction vector. By default it starts at the origin and
 * points along +Z.
 */
using System;
using System.Windows.Media.Media3D;

namespace Rig.Interop
{
    public class PickRay
    {
        public PickRay()
        {
            m_origin = new Point3D(0.0, 0.0, 0.0);
            m_direction = new Vector3D(0.0, 0.0, 1.0);
        }

        public PickRay(Point3D origin, Vector3D direction)
        {
            m_origin = origin;
            // The constructor stores the direction as given; only the Direction setter normalizes
            // it.
            m_direction = direction;
        }

        public Point3D Origin
        {
            get
            {
                return m_origin;
            }
            set
            {
                m_origin = value;
            }
        }

        public Vector3D Direction
        {
            get { return m_direction; }
            set
            {
                m_direction = value;
                // Normalizing gives the stored vector unit length; for example, setting (0, 3, 4)
                // stores (0, 0.6, 0.8).
                m_direction.Normalize();
            }
        }

        private Point3D m_origin;
        private Vector3D m_direction;
    }
}
