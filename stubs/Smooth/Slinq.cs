// Stand-in for Smooth.Slinq (Smooth.Foundations, absent): lazy query chains over plain C# iterators.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Smooth.Slinq
{
    // A query chain. C is the original's context type; here it only tags the chain. Deliberately not
    // IEnumerable<T>: Where/Select/... must bind to Slinqable, and the terminal operators are instance
    // methods so that they win over System.Linq in files that import both.
    public struct Slinq<T, C>
    {
        private readonly IEnumerable<T> _items;

        internal Slinq(IEnumerable<T> items)
        {
            _items = items;
        }

        internal IEnumerable<T> Items { get { return _items ?? Enumerable.Empty<T>(); } }

        public void ForEach(Action<T> action)
        {
            foreach (T item in Items) action(item);
        }

        public void ForEach<P>(Action<T, P> action, P parameter)
        {
            foreach (T item in Items) action(item, parameter);
        }

        public T First()
        {
            foreach (T item in Items) return item;
            throw new InvalidOperationException("Slinq is empty.");
        }

        public T FirstOrDefault()
        {
            foreach (T item in Items) return item;
            return default(T);
        }

        public T FirstOrDefault(Func<T, bool> predicate)
        {
            foreach (T item in Items) if (predicate(item)) return item;
            return default(T);
        }

        public bool Any(Func<T, bool> predicate)
        {
            foreach (T item in Items) if (predicate(item)) return true;
            return false;
        }

        public int Count()
        {
            int count = 0;
            foreach (T item in Items) count++;
            return count;
        }

        public bool Contains(T value)
        {
            var comparer = EqualityComparer<T>.Default;
            foreach (T item in Items) if (comparer.Equals(item, value)) return true;
            return false;
        }

        public List<T> ToList()
        {
            return new List<T>(Items);
        }

        public Slinq<T, C> Skip(int count)
        {
            return new Slinq<T, C>(Enumerable.Skip(Items, count));
        }

        // Keys in order of first appearance, values in source order, default equality.
        public Lookup<K, T> ToLookup<K>(Func<T, K> selector)
        {
            return new Lookup<K, T>(Enumerable.GroupBy(Items, selector).ToList());
        }
    }

    public struct Grouping<K, T, C>
    {
        public readonly K key;
        public readonly Slinq<T, C> values;

        public Grouping(K key, Slinq<T, C> values)
        {
            this.key = key;
            this.values = values;
        }
    }

    public class Lookup<K, T>
    {
        private List<IGrouping<K, T>> _groups;

        internal Lookup(List<IGrouping<K, T>> groups)
        {
            _groups = groups;
        }

        // The original returns the lookup to a pool; here the lookup just lets go of its groups.
        public Slinq<Grouping<K, T, Lookup<K, T>>, Lookup<K, T>> SlinqAndDispose()
        {
            var groups = _groups ?? new List<IGrouping<K, T>>();
            _groups = null;
            return new Slinq<Grouping<K, T, Lookup<K, T>>, Lookup<K, T>>(
                groups.Select(g => new Grouping<K, T, Lookup<K, T>>(g.Key, new Slinq<T, Lookup<K, T>>(g))));
        }
    }

    public static class Slinqable
    {
        // Lists are read by index up to the count they have when the chain is made.
        public static Slinq<T, IList<T>> Slinq<T>(this IList<T> list)
        {
            return new Slinq<T, IList<T>>(Indexed(list, list.Count));
        }

        public static Slinq<T, IEnumerable<T>> Slinq<T>(this IEnumerable<T> items)
        {
            return new Slinq<T, IEnumerable<T>>(items);
        }

        private static IEnumerable<T> Indexed<T>(IList<T> list, int count)
        {
            for (int i = 0; i < count && i < list.Count; i++) yield return list[i];
        }

        public static Slinq<T, C> Where<T, C>(this Slinq<T, C> slinq, Func<T, bool> predicate)
        {
            return new Slinq<T, C>(Enumerable.Where(slinq.Items, predicate));
        }

        public static Slinq<T, C> Where<T, C, P>(this Slinq<T, C> slinq, Func<T, P, bool> predicate, P parameter)
        {
            return new Slinq<T, C>(Enumerable.Where(slinq.Items, item => predicate(item, parameter)));
        }

        public static Slinq<U, C> Select<T, C, U>(this Slinq<T, C> slinq, Func<T, U> selector)
        {
            return new Slinq<U, C>(Enumerable.Select(slinq.Items, selector));
        }

        public static Slinq<U, C> SelectMany<T, C, U, UC>(this Slinq<T, C> slinq, Func<T, Slinq<U, UC>> selector)
        {
            return new Slinq<U, C>(Enumerable.SelectMany(slinq.Items, item => selector(item).Items));
        }

        // Stable: equal keys keep their source order.
        public static Slinq<T, C> OrderBy<T, C, K>(this Slinq<T, C> slinq, Func<T, K> selector)
        {
            return new Slinq<T, C>(Enumerable.OrderBy(slinq.Items, selector));
        }

        public static Slinq<T, C> OrderByDescending<T, C, K>(this Slinq<T, C> slinq, Func<T, K> selector)
        {
            return new Slinq<T, C>(Enumerable.OrderByDescending(slinq.Items, selector));
        }

        public static Slinq<Grouping<K, T, C>, C> GroupBy<T, C, K>(this Slinq<T, C> slinq, Func<T, K> selector)
        {
            return new Slinq<Grouping<K, T, C>, C>(
                Enumerable.GroupBy(slinq.Items, selector).Select(g => new Grouping<K, T, C>(g.Key, new Slinq<T, C>(g))));
        }
    }
}
