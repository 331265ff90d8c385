/*
 * A counter that never drops below zero and converts to true while it is positive. After two ++
 * and one --, it is still true; after a second -- it is false, and any further -- has no effect.
 */
namespace Prinelix.Utilities
{
    public struct Condition
    {
        private int _value;
        public int Value { get { return _value; } }

        public static Condition operator ++(Condition condition)
        {
            condition._value++;
            return condition;
        }

        public static Condition operator --(Condition condition)
        {
            if (condition._value > 0)
                condition._value--;

            return condition;
        }

        public static implicit operator bool(Condition condition)
        {
            return condition._value > 0;
        }
    }
}
