using System.Collections.Generic;
using System.Linq;

namespace LRDisplay
{
    public static class ShuffleExtension
    {
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, System.Random rng)
        {
            T[] elements = source.ToArray();

            for (int i = elements.Length - 1; i > 0; i--)
            {
                // Swap element "i" with a random earlier element it (or itself)
                int swapIndex = rng.Next(i + 1);
                // The picked element is yielded at once and its slot takes element i, so no
                // element comes out twice.
                yield return elements[swapIndex];
                elements[swapIndex] = elements[i];
            }
            // Lets not forget the first element
            if (elements.Length > 0)
                yield return elements[0];
        }
    }
}
