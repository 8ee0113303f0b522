using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace Velbebex.MVVM.Cocoa
{
	public static class LinqExtensionOverloads
    {


		#region LINQ extension overloads.


		/// <summary>
		/// Filters a sequence of values based on a predicate.
		/// </summary>
		/// <returns>A sequence that contains elements from the input sequence (<paramref name="source" />) that satisfy the condition specified by <paramref name="predicate" />.</returns>
		/// <param name="source">The collection to filter.</param>
		/// <param name="predicate">A function to test each source element for a condition.</param>
		/// <typeparam name="TSource">The type of objects in the source collection.</typeparam>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="source" /> is <c>null</c>.</exception>
		public static IObservable<TSource> Where<TSource>(this IObservable<TSource> source,
														  Func<TSource, bool> predicate)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (predicate == null)
			{
				throw new ArgumentNullException("predicate");
			}

			return System.Reactive.Linq.Observable.Where(source, predicate);
		}

		#endregion LINQ extension overloads.
    }
}
