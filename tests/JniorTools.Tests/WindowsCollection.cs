using Xunit;

namespace JniorTools.Tests
{
    // The test classes that make windows run one after the other: Mono's X11 driver hangs when two threads
    // make and pump windows at once.
    [CollectionDefinition("Windows")]
    public class WindowsCollection
    {
    }
}
