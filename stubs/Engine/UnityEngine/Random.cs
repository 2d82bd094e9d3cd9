// Stand-in for Unity's UnityEngine.Random: random numbers.
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>An int in [min, max) (max exclusive, as Unity's int overload); min when max &lt;= min.</summary>
        public static int Range(int min, int max) => max <= min ? min : System.Random.Shared.Next(min, max);
    }
}
