// Stand-in: C# compiles `array[1..]` to RuntimeHelpers.GetSubArray, which .NET Framework lacks.
// This internal class holds only that method; the compiler takes it over mscorlib's class.
namespace System.Runtime.CompilerServices
{
    internal static class RuntimeHelpers
    {
        public static T[] GetSubArray<T>(T[] array, Range range)
        {
            (int offset, int length) = range.GetOffsetAndLength(array.Length);
            T[] result = new T[length];
            Array.Copy(array, offset, result, 0, length);
            return result;
        }
    }
}
