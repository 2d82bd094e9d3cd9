// Stand-in for Unity's UnityEngine.Quaternion: a rotation value (kept as Euler angles in degrees).
using System;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        private Vector3 _euler;

        public static Quaternion identity => new Quaternion();

        public Vector3 eulerAngles
        {
            get { return _euler; }
            set { _euler = value; }
        }

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { _euler = new Vector3(x, y, z) };

        public static Quaternion Euler(Vector3 euler) => new Quaternion { _euler = euler };

        public bool Equals(Quaternion other) => _euler.Equals(other._euler);
        public override bool Equals(object obj) => obj is Quaternion q && Equals(q);
        public override int GetHashCode() => _euler.GetHashCode();
        /// <summary>
        /// Compares the stored angles, so Euler(0, 360, 0) differs from identity, unlike Unity,
        /// which compares the rotations.
        /// </summary>
        public static bool operator ==(Quaternion a, Quaternion b) => a._euler == b._euler;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    }
}
