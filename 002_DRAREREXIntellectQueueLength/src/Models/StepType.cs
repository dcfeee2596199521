/*
 * Selects the report interval unit, whose integer value is sent to the report procedure.
 */
namespace DRAREREX.Intellect.QueueLength.Models
{
    public enum StepType { Empty=0, Second, Minute, Hour, Day }
}
