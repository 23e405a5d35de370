/*
 * Immutable pair, exposed through the readonly fields a and b.
 */
namespace Util
{
    public class Tuple2<A, B>
    {
        public readonly A a;
        public readonly B b;

        public Tuple2(A a, B b)
        {
            this.a = a;
            this.b = b;
        }
    }
}
