namespace WindRemoter
{
    /// <summary>
    /// How far a cloud connection got: the service, the sign-in, then the device by its name.
    /// </summary>
    public enum CloudConnectingStates
    {
        Idle,
        Connecting,
        ServerNotReachable,
        AccessDenied,
        DevNotExists,
        Ok
    }
}
