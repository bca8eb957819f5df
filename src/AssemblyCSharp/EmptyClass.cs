/*
 * Declares an empty public class with no members or behavior.
 */
namespace AssemblyCSharp
{
    public class EmptyClass
    {
    }
}
