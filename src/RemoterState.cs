/*
 * Names three connection stages: disconnected, connecting and connected.
 */
namespace WindRemoter
{
    public enum RemoterState
    {
        Disconnected,
        Connecting,
        Connected
    }
}
