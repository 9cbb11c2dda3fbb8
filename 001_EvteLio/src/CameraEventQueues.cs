/// <summary>
/// Holds the queue name that the camera handlers subscribe to on MessageBroker.
/// </summary>
public class CameraEventQueues
{
    public static readonly string Default = "CameraEventQueueDefault";
}
