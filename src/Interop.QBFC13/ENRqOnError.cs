/*
 * Lists the error-handling values that IAttributesRqSet.OnError gets and sets, each passed across
 * COM as its integer.
 */
namespace Interop.QBFC13
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// TypeIdentifier matches this embedded enum by scope GUID and name, so the integers must stay
    /// as declared.
    /// </summary>
    [TypeIdentifier("0cb030a6-7b72-42ce-b92a-849b4a4a2cfb", "Interop.QBFC13.ENRqOnError")]
    public enum ENRqOnError
    {
        roeStop = 0,
        roeContinue = 1,
        roeRollback = 2,
    }
}
