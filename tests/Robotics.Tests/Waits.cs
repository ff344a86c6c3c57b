namespace Robotics.Tests
{
    /// <summary>
    /// Bounds the tests' waits for replies, connects and events: each wait ends as soon as what it
    /// waits for happens, so only a hang reaches this, even while parallel tests keep Mono's thread
    /// pool busy.
    /// </summary>
    internal static class Waits
    {
        public const int HangBoundMs = 30000;
    }
}
