using System.Collections.Generic;
using System.Linq;

namespace DranoTra.Utils
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Every n-th item, starting with the first.
        /// </summary>
        public static IEnumerable<T> GetNth<T>(this IEnumerable<T> source, int n)
        {
            return source.Where((item, index) => index % n == 0);
        }
    }
}
