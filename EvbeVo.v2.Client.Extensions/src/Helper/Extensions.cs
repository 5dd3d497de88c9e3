/*
 * Static extension helpers for walking chains and trees, trimming and padding strings, converting
 * times through NodaTime in the zone from Functions.GetTimeZone, reordering observable
 * collections, converting Xamarin colours, JSON conversion and cloning, combining predicate
 * expressions, reflective property search, sequential async loops and batching. The class holds no
 * state, and most methods stand alone. A few rely on each other: AndAll and OrAll fold their
 * inputs with AndAlso or OrElse, the colour methods round through ToInt32, and GetPropertyFullName
 * builds on GetPropertyName. NonConsecutive validates its argument and then hands off to
 * NonConsecutiveImpl, and the two RecursivePropertySearch overloads call each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NodaTime;
using EvbeVo.v2.Client.Extensions.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    public static class Extensions
    {
        /// <summary>
        /// Binds the property to the path on the element's binding context and returns the element,
        /// so a view can be built and bound in one expression.
        /// </summary>
        public static T WithBinding<T>(this T bindable, BindableProperty property, string path) where T : BindableObject
        {
            bindable.SetBinding(property, path);
            return bindable;
        }

        /// <summary>
        /// Follows a single-child chain from item, yielding each node until the selector returns
        /// null; the null is pushed, popped and skipped, which empties the stack and ends the walk.
        /// A null item yields nothing.
        /// </summary>
        public static IEnumerable<T> Traverse<T>(this T item, Func<T, T> childSelector)
        {
            var stack = new Stack<T>(new[] { item });
            while (stack.Any())
            {
                var next = stack.Pop();
                if (next != null)
                {
                    yield return next;
                    stack.Push(childSelector(next));
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order walk: a node is yielded before its children are read. Children are
        /// pushed in order, so the last child returned by the selector is visited first.
        /// </summary>
        public static IEnumerable<T> Traverse<T>(this T item, Func<T, IEnumerable<T>> childSelector)
        {
            var stack = new Stack<T>(new[] { item });
            while (stack.Any())
            {
                var next = stack.Pop();

                yield return next;

                foreach (var child in childSelector(next))
                {
                    stack.Push(child);
                }
            }
        }

        /// <summary>
        /// Same depth-first walk over several roots. The stack is seeded from items, so the last
        /// root is popped and explored first.
        /// </summary>
        public static IEnumerable<T> Traverse<T>(this IEnumerable<T> items, Func<T, IEnumerable<T>> childSelector)
        {
            var stack = new Stack<T>(items);
            while (stack.Any())
            {
                var next = stack.Pop();
                yield return next;
                foreach (var child in childSelector(next))
                {
                    stack.Push(child);
                }
            }
        }

        public static string Limit(this string str, int length)
        {
            // Returns the first length characters, or the whole string when it is shorter; a
            // negative length makes Substring throw.
            return str.Substring(0, (str.Length > length) ? length : str.Length);
        }

        public static int MonthDifference(this DateTime lValue, DateTime rValue)
        {
            // Counts calendar months only and ignores the day: March of year Y+1 against November
            // of year Y gives (3-11)+12*1 = 4.
            return (lValue.Month - rValue.Month) + 12 * (lValue.Year - rValue.Year);
        }

        public static MethodInfo GetGenericMethod(this Type t, string name, Type[] genericArgTypes, Type[] argTypes, Type returnType)
        {
            // Only public static methods are searched, and Single throws when no overload, or more
            // than one, matches the name, generic arity, exact parameter types and return type.
            return t.GetMethods(BindingFlags.Static | BindingFlags.Public).Where(m => m.Name == name
                        && m.GetGenericArguments().Length == genericArgTypes.Length)
                    .Where(m => m.GetParameters().Select(pi => pi.ParameterType).SequenceEqual(argTypes))
                    .Where(m => m.ReturnType == returnType)
                    .Single().MakeGenericMethod(genericArgTypes);
        }

        /// <summary>
        /// Reorders in place with Move rather than clearing and refilling, so observers get move
        /// notifications and keep the same instances.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, IComparer<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            // Positions before i already hold their sorted items, so the search for
            // sortableList[i] starts at i and finds an unplaced copy even when equal items repeat.
            for (int i = 0; i < sortableList.Count; i++)
            {
                int j = i;
                while (!EqualityComparer<T>.Default.Equals(collection[j], sortableList[i]))
                    j++;
                collection.Move(j, i);
            }
        }

        /// <summary>
        /// The result carries the wall-clock time in the zone from Functions.GetTimeZone, with
        /// DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime ToUnspecifiedDateTime(this Instant instant) => instant.InZone(Functions.GetTimeZone()).ToDateTimeUnspecified();

        /// <summary>
        /// The DateTime's Kind is not used; it is read as wall-clock time in that zone. Lenient
        /// mapping keeps gap and overlap times from throwing: a time skipped by a clock change is
        /// moved forward by the gap, and an ambiguous time takes the earlier offset.
        /// </summary>
        public static Instant LocalToInstant(this DateTime localDatetime) =>
            LocalDateTime.FromDateTime(localDatetime).InZoneLeniently(Functions.GetTimeZone()).ToInstant();

        public static IEnumerable<TEnum> GetFlags<TEnum>(this TEnum input) where TEnum : Enum
        {
            // HasFlag tests that every bit of value is set in input. A zero-valued member such as
            // None therefore always matches, and a combined member is yielded only when all of its
            // bits are present.
            foreach (Enum value in Enum.GetValues(typeof(TEnum)))
                if (input.HasFlag(value))
                    yield return (TEnum)value;
        }

        public static bool EqualsNoCase(this string one, string two)
        {
            // Two nulls compare equal; null against a non-null string does not.
            return string.Equals(one, two, StringComparison.InvariantCultureIgnoreCase);
        }

        public static string Concatenate(this IEnumerable<string> items, string seperator = "")
        {
            return string.Join(seperator, items);
        }

        public static int IndexOf<TSource>(this Collection<TSource> source, Func<TSource, bool> predicate)
        {
            // Finds the first matching item and then looks up its position, so the index is that
            // of the first match.
            return source.IndexOf(source.FirstOrDefault(predicate));
        }

        /// <summary>
        /// With appendDots the result is at most maxLength long including the dots. With maxLength
        /// 10, "Hello" gives "Hello..." and "HelloWorld!" gives "HelloWo...". Without dots, a
        /// string of exactly maxLength falls through to Substring and comes back whole.
        /// </summary>
        public static string GetMaxString(this string input, int maxLength, bool appendDots = false)
        {
            if (!appendDots && input.Length < maxLength)
                return input;

            if (appendDots && (input.Length + 3) < maxLength)
                return input + "...";

            return input.Substring(0, maxLength - (appendDots ? 3 : 0)) + (appendDots ? "..." : "");
        }

        public static string CenterStringWithConstantLength(this string value, int length)
        {
            if (value.Length >= length)
                return value;

            // Splits the padding so that the odd space goes to the left. For "abc" and length 8:
            // left = 5/2 = 2, totalAdjustment = 2, PadLeft(6) adds three spaces and PadRight(8)
            // adds two.
            int left = (length - value.Length) / 2;
            int overlap = left + left + value.Length - length;
            int totalAdjustment = left;

            if (overlap > 0)
                totalAdjustment -= overlap;

            return value.PadLeft(length - totalAdjustment, ' ').PadRight(length, ' ');
        }

        public static string FirstCharToUpper(this string input)
        {
            switch (input)
            {
                case null: throw new ArgumentNullException(nameof(input));
                case "": throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));
                // Uses current-culture upper-casing of the first character and leaves the rest as
                // given.
                default: return input.First().ToString().ToUpper() + input.Substring(1);
            }
        }

        public static string FirstCharToLower(this string input)
        {
            // Null and empty input both raise ArgumentException here, unlike FirstCharToUpper,
            // which uses ArgumentNullException for null.
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException(nameof(input));

            return input.First().ToString().ToLower() + input.Substring(1);
        }

        public static void WaitAndUnwrapException(this Task task)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));
            // Blocks the calling thread until the task finishes; GetAwaiter().GetResult() rethrows
            // the task's own exception rather than an AggregateException.
            task.GetAwaiter().GetResult();
        }

        public static JObject ToJObject<T>([NotNull]this T obj, JsonSerializer serializer = null)
        {
            // Without a serializer, property names are camel-cased; a supplied serializer is used
            // as is.
            if (serializer == null)
                serializer = new JsonSerializer { ContractResolver = new CamelCasePropertyNamesContractResolver() };

            // The token tree from FromObject is written to JSON text and parsed again, so the
            // caller receives a tree built by parsing that text.
            return JObject.Parse(JObject.FromObject(obj, serializer).ToString());
        }

        public static Color ConvertColor(this Xamarin.Forms.Color color)
        {
            // Xamarin channels run from 0 to 1 and are scaled to 0–255 with ToInt32's rounding:
            // 0.5 * 255 = 127.5 becomes 128.
            return Color.FromArgb((color.A * 255).ToInt32(), (color.R * 255).ToInt32(), (color.G * 255).ToInt32(), (color.B * 255).ToInt32());
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            return (enumerable == null) || !enumerable.Any();
        }


        public static int ToInt32(this double value)
        {
            // Math.Round rounds halves to even (2.5 gives 2, 3.5 gives 4); Convert.ToInt32 throws
            // OverflowException outside the int range.
            return Convert.ToInt32(Math.Round(value));
        }

        public static string HexConverter(this Xamarin.Forms.Color c)
        {
            // Alpha is dropped, and the result is "#RRGGBB" in upper-case hex: R 1, G 0.5, B 0
            // gives "#FF8000".
            string hex = $"#{(c.R * 255).ToInt32():X2}{(c.G * 255).ToInt32():X2}{(c.B * 255).ToInt32():X2}";
            return hex;
        }

        public static IEnumerable<TResult> LeftOuterJoin<TSource, TInner, TKey, TResult>(
            this IEnumerable<TSource> source,
            IEnumerable<TInner> other,
            Func<TSource, TKey> func,
            Func<TInner, TKey> innerkey,
            Func<TSource, TInner, TResult> res)
        {
            // GroupJoin pairs each source item with all matching inner items. DefaultIfEmpty keeps
            // unmatched source items, which reach res with default(TInner), and several matches
            // give one result per match.
            return source.GroupJoin(
                    other,
                    f => func.Invoke(f),
                    b => innerkey.Invoke(b),
                    (f, g) => new { f, g })
                .SelectMany(
                    b => b.g.DefaultIfEmpty(),
                    (b, result) => res.Invoke(b.f, result));
        }

        /// <summary>
        /// Deep copy through a JSON round trip with default settings, so the copy holds only what
        /// Json.NET serializes and reads back for T.
        /// </summary>
        public static T Clone<T>(this T source) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));

        [Pure]
        public static Expression<Func<T, bool>> AndAll<T>(this Expression<Func<T, bool>> expression, params Expression<Func<T, bool>>[] additionalExpressions)
        {
            if (expression == null)
                throw new ArgumentNullException(nameof(expression));
            if (additionalExpressions == null)
                throw new ArgumentNullException(nameof(additionalExpressions));

            // The list always holds expression, so the fold starts from it; Aggregate nests the
            // terms left to right, as ((a && b) && c).
            var exp = new List<Expression<Func<T, bool>>>() { expression };
            exp.AddRange(additionalExpressions);
            if (!exp.Any())
                return t => true;

            return exp.Aggregate(AndAlso);
        }

        [Pure]
        public static Expression<Func<T, bool>> OrAll<T>(this Expression<Func<T, bool>> expression, params Expression<Func<T, bool>>[] additionalExpressions)
        {
            if (expression == null)
                throw new ArgumentNullException(nameof(expression));
            if (additionalExpressions == null)
                throw new ArgumentNullException(nameof(additionalExpressions));

            // Folds with short-circuit OR in the same left-to-right nesting.
            var exp = new List<Expression<Func<T, bool>>>() { expression };
            exp.AddRange(additionalExpressions);
            if (!exp.Any())
                return t => true;

            return exp.Aggregate(OrElse);
        }

        [Pure]
        public static Expression<Func<T, bool>> AndAll<T>(this Expression<Func<T, bool>>[] additionalExpressions)
        {
            if (additionalExpressions == null)
                throw new ArgumentNullException(nameof(additionalExpressions));

            var exp = new List<Expression<Func<T, bool>>>();
            exp.AddRange(additionalExpressions);
            // An empty array yields a predicate that is always true.
            if (!exp.Any())
                return t => true;

            return exp.Aggregate(AndAlso);
        }

        [Pure]
        public static Expression<Func<T, bool>> OrAll<T>(this Expression<Func<T, bool>>[] additionalExpressions)
        {
            if (additionalExpressions == null)
                throw new ArgumentNullException(nameof(additionalExpressions));

            var exp = new List<Expression<Func<T, bool>>>();
            exp.AddRange(additionalExpressions);
            // An empty array also yields an always-true predicate here, even though this combines
            // with OR.
            if (!exp.Any())
                return t => true;

            return exp.Aggregate(OrElse);
        }

        public static Expression<Func<T, bool>> AndAlso<T>(Expression<Func<T, bool>> left,
            Expression<Func<T, bool>> right)
        {
            // The right body is rewritten against the left lambda's parameters, so the combined
            // lambda declares a single parameter list that both operands refer to.
            var rightExpr = new ExpressionParameterReplacer(right.Parameters, left.Parameters).Visit(right.Body)
                            ?? throw new InvalidOperationException();
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, rightExpr), left.Parameters);
        }

        public static Expression<Func<T, bool>> OrElse<T>(Expression<Func<T, bool>> left,
            Expression<Func<T, bool>> right)
        {
            var rightExpr = new ExpressionParameterReplacer(right.Parameters, left.Parameters).Visit(right.Body)
                            ?? throw new InvalidOperationException();
            return Expression.Lambda<Func<T, bool>>(Expression.OrElse(left.Body, rightExpr), left.Parameters);
        }

        /// <summary>
        /// Returns true when any public instance property declared on the runtime type itself, but
        /// not inherited, has a ToString value containing value, ignoring case. A null key matches
        /// every property name.
        /// </summary>
        public static bool RecursivePropertySearch(this object obj, string key, string value, int levels = 0)
        {
            try
            {
                if (obj == null)
                    return false;

                // A blank search value matches everything, but a null object never matches, even
                // in that case.
                if (string.IsNullOrWhiteSpace(value))
                    return true;

                var typeInfo = obj.GetType().GetTypeInfo();

                var similarProperty = typeInfo.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .Any(x =>
                    {
                        if (key == null || x.Name == key)
                        {
                            // Indexer properties and null values are skipped, because they have no
                            // single value to compare.
                            if (x.GetIndexParameters().Length == 0 && x.GetValue(obj) != null)
                                return x.GetValue(obj).ToString().ToLowerInvariant().Contains(value.ToLowerInvariant());
                        }
                        return false;
                    });

                // Recursion happens only when this level found nothing. Each property value is
                // searched with levels - 1 through the overload that passes a null key, so deeper
                // levels match any property name. With levels 1, the nested object's properties
                // are checked, but not their own children.
                if (!similarProperty && levels > 0)
                {
                    var anytrue = typeInfo
                        .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                        .Select(x => x.GetValue(obj))
                        .Select(innerProp => innerProp.RecursivePropertySearch(value, levels - 1)).Any(x => x);

                    if (anytrue)
                        return true;
                }

                return similarProperty;
            }
            catch (Exception)
            {
                // Any exception from reflection or a property getter is treated as no match.
                return false;
            }
        }

        public static bool RecursivePropertySearch(this object obj, string value, int levels = 0) =>
            obj.RecursivePropertySearch(null, value, levels);

        public static async Task ForEachExAsync<T>(this IEnumerable<T> items, Func<T, Task> action)
        {
            foreach (T item in items)
            {
                // Awaits each action before starting the next, so the calls run one at a time in
                // sequence order.
                await action(item);
            }
        }

        public static async Task<List<U>> ForEachExAsync<T, U>(this IEnumerable<T> items, Func<T, Task<U>> action)
        {
            List<U> retlst = new List<U>();
            foreach (T item in items)
            {
                // Results are collected in the order of the items.
                retlst.Add(await action(item));
            }
            return retlst;
        }

        public static void ForEachEx<T>(this IEnumerable<T> items, Action<T, int> action)
        {
            // The sequence is materialized once so that each item gets a stable zero-based index.
            var list = items.ToList();
            for (var i = 0; i < list.Count; i++)
            {
                action(list[i], i);
            }
        }

        public static async Task ForEachExAsync<T>(this IEnumerable<T> items, Func<T, int, Task> action)
        {
            var list = items.ToList();
            for (var i = 0; i < list.Count; i++)
            {
                await action(list[i], i);
            }
        }

        public static void Remove<T>(this Collection<T> items, Func<T, bool> match)
        {
            if (match == null)
                throw new ArgumentNullException(nameof(match));

            // Walks backwards so that RemoveAt does not shift the items still to be visited.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (match(items[i]))
                    items.RemoveAt(i);
            }
        }

        public static void ProcessInBatches<TItem>(
            this IEnumerable<TItem> items,
            int batchSize,
            Action<IEnumerable<TItem>> processBatch)
        {
            // Consecutive items share index / batchSize: seven items with batchSize 3 form batches
            // of 3, 3 and 1. GroupBy reads the whole source before the first batch, and a
            // batchSize of 0 throws DivideByZeroException when the groups are built.
            var batches = items.Select((item, index) => new { item, index })
                .GroupBy(b => b.index / batchSize, b => b.item);

            foreach (var batch in batches)
            {
                processBatch(batch);
            }

        }

        public static IEnumerable<T> ProcessInBatches<TItem, T>(
            this IEnumerable<TItem> items,
            int batchSize,
            Func<IEnumerable<TItem>, T> processBatch)
        {
            // This runs lazily: no batch is built or processed until the result is enumerated, and
            // enumerating it again runs everything again.
            var batches = items.Select((item, index) => new { item, index })
                .GroupBy(b => b.index / batchSize, b => b.item);
            foreach (var batch in batches)
            {
                yield return processBatch(batch);
            }
        }

        public static async Task ProcessInBatchesAsync<TItem>(
            this IEnumerable<TItem> items,
            int batchSize,
            Func<IEnumerable<TItem>, Task> processBatch)
        {
            var batches = items.Select((item, index) => new { item, index })
                .GroupBy(b => b.index / batchSize, b => b.item);

            foreach (var batch in batches)
            {
                // Batches are awaited one after another and never run concurrently.
                await processBatch(batch);
            }
        }

        public static async Task<List<U>> ProcessInBatchesAsync<TItem, U>(
            this IEnumerable<TItem> items,
            int batchSize,
            Func<IEnumerable<TItem>, Task<List<U>>> processBatch)
        {
            var batches = items.Select((item, index) => new { item, index })
                .GroupBy(b => b.index / batchSize, b => b.item);

            List<U> retList = new List<U>();
            foreach (var batch in batches)
            {
                // Each batch is passed as an array, and its results are appended in batch order.
                retList.AddRange(await processBatch(batch.ToArray()));
            }
            return retList;
        }


        public static int[] FindAllIndexof<T>(this IEnumerable<T> values, T val)
        {
            // Matches by object.Equals: searching [a, b, a] for a gives [0, 2].
            return values.Select((b, i) => object.Equals(b, val) ? i : -1).Where(i => i != -1).ToArray();
        }

        public static int[] FindAllIndexof<T>(this IEnumerable<T> values, T val, IEqualityComparer<T> comparer)
        {
            return values.Select((b, i) => comparer.Equals(b, val) ? i : -1).Where(i => i != -1).ToArray();
        }

        /// <summary>
        /// Returns all non consecutive values from an <paramref name="input"/> list.
        /// <example>
        ///     List of A, A, B, B, C will return A, B, C
        /// </example>
        /// </summary>
        /// <typeparam name="T">Any object type.</typeparam>
        /// <param name="input">The list.</param>
        /// <returns>A list of non consecutive items.</returns>
        public static IEnumerable<T> NonConsecutive<T>(this IEnumerable<T> input)
        {
            // Checked here rather than in the iterator, so a null input throws at the call instead
            // of at the first enumeration.
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            return NonConsecutiveImpl(input);
        }

        public static IEnumerable<IEnumerable<T>> Partition<T>(this IEnumerable<T> items, int partitionSize)
        {
            int i = 0;
            // The counter i is captured and incremented once per element as GroupBy reads the
            // source. ToArray runs that pass once, so consecutive runs of partitionSize items form
            // each group.
            return items.GroupBy(x => i++ / partitionSize).ToArray();
        }

        public static Xamarin.Forms.Page CurrentPage(this Xamarin.Forms.Application app)
        {
            // The app argument is not used, and everything is read from Application.Current. With
            // an empty navigation stack, MainPage itself is returned.
            Xamarin.Forms.Page page = Xamarin.Forms.Application.Current.MainPage;

            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
            {
                var idx = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                page = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[idx];
                // A FlyoutPage, or a type deriving directly from one, is replaced by its Detail
                // page; deeper subclasses are returned unchanged.
                if (page.GetType() == typeof(Xamarin.Forms.FlyoutPage) || page.GetType().GetTypeInfo().BaseType == typeof(Xamarin.Forms.FlyoutPage))
                {
                    page = ((Xamarin.Forms.FlyoutPage)page).Detail;
                }
            }

            return page;
        }

        /// <summary>
        /// Builds a name from the member chain joined by underscores, so t =&gt; t.Address.City
        /// gives "Address_City". Any other expression shape throws ApplicationException.
        /// </summary>
        internal static string GetPropertyFullName(this Expression propertyExpression)
        {
            // deal with the simple "(Type t) => t.Property" case, where the expression Body
            // is just the MemberExpression we're looking for
            var me = propertyExpression as MemberExpression;
            if (me != null)
                return GetPropertyName(me);

            // deal with the "(Type t) => t.Property.Member" case where the expression Body is
            // a UnaryExpression whose Operand is what we're looking for
            var ue = propertyExpression as UnaryExpression;
            if (ue != null)
                return GetPropertyName(ue.Operand as MemberExpression);

            // deal with the "() => account.Owner" case.  In this case, the propertyExpression.Body
            // will be the MemberExpression we're looking for.  Note that we count this as a "simple
            // expression" even though its depth may be greater than 1 (i.e. () => a.b.c.d)
            var le = propertyExpression as LambdaExpression;
            if (le != null)
                return GetPropertyFullName(le.Body);

            throw new ApplicationException(string.Format("Expression: {0} is not MemberExpression", propertyExpression));
        }

        internal static string GetPropertyName(MemberExpression me)
        {
            string propertyName = me.Member.Name;
            // Recursion stops at the lambda parameter, an 'as' cast or a constant, such as a
            // captured closure object, so those roots add no segment.
            if (me.Expression.NodeType != ExpressionType.Parameter
                && me.Expression.NodeType != ExpressionType.TypeAs
                && me.Expression.NodeType != ExpressionType.Constant)
                // recurse left hand expression tree
                propertyName = GetPropertyName(me.Expression as MemberExpression) + "_" + propertyName;

            return propertyName;
        }

        private static IEnumerable<T> NonConsecutiveImpl<T>(this IEnumerable<T> input)
        {
            // The first flag makes a leading item that equals default(T) still count as a change,
            // so it is yielded.
            bool first = true;
            T lastItem = default;
            foreach (var item in input)
            {
                // Each item is compared only with the last yielded item, so A, A, B, A gives A, B,
                // A.
                if (first || !object.Equals(item, lastItem))
                {
                    yield return item;
                    lastItem = item;
                    first = false;
                }
            }
        }
    }
}
