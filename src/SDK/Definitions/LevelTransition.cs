using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// A level on its way to a target: the target, the time the change takes in milliseconds and
    /// the level it started from, when known.
    /// </summary>
    [EntityDataType(Id = "crestron:LevelTransition")]
    public class LevelTransition
    {
        public LevelTransition(double target, long transitionTimeMs, double? current)
        {
            Target = target;
            TransitionTimeMs = transitionTimeMs;
            Current = current;
        }

        [EntityValue(Id = "target")]
        public double Target { get; set; }

        [EntityValue(Id = "transitionTimeMs")]
        public long TransitionTimeMs { get; set; }

        [EntityValue(Id = "current")]
        public double? Current { get; set; }
    }
}
