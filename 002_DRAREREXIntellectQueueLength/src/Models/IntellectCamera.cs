/*
 * Carries a camera id and its IP address for linked-camera lookups.
 */
namespace DRAREREX.Intellect.QueueLength.Models
{
    public class IntellectCamera
    {
        public string Id { get; set; }
        public string Ip { get; set; }
    }
}
