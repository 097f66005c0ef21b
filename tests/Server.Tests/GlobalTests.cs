/*
 * Checks the shared helpers: the converters that turn raw robot values into display strings,
 * ZipAll, and the Publisher that raises events to every subscriber.
 */
using System.Collections.Generic;
using System.Linq;
using Server.Events;
using Xunit;

namespace Server.Tests
{
    public class GlobalTests
    {
        [Fact]
        public void Converters_show_the_robot_units()
        {
            // The expected strings show the raw units: 19000 millivolts gives 19.00 V, and 1250
            // milliamps gives 1.25 A.
            Assert.Equal("19.00 V", GlobalFunctions.Convert_robot_voltage_to_string(19000));
            Assert.Equal("1.25 A", GlobalFunctions.Convert_robot_current_to_string(1250));
            // The raw capacity is divided by the second argument: 25000 / 10 and 2500000 / 1000
            // both give 2500 mAh.
            Assert.Equal("2500 mAh", GlobalFunctions.Convert_robot_capacity_to_string(25000, 10));
            Assert.Equal("2500 mAh", GlobalFunctions.Convert_robot_capacity_to_string(2500000, 1000));
            // The raw distance is in centimetres: 150 gives 1.50 m.
            Assert.Equal("1.50 m", GlobalFunctions.Convert_robot_distance_to_string(150));
        }

        [Fact]
        public void Converters_follow_the_state_codes_the_screens_branch_on()
        {
            Assert.Equal(new[] { "Idle", "Error", "Charging" }, new long[] { 2, 3, 4 }.Select(GlobalFunctions.Convert_robot_charge_state_to_string));
            Assert.Equal(new[] { "Error", "OK" }, new long[] { 2, 3 }.Select(GlobalFunctions.Convert_robot_batery_state_to_string));
            // Wire state 3: both sides in; 1: only the left side.
            Assert.Equal("In", GlobalFunctions.Convert_robot_wire_state_to_string(3, 1, 0));
            Assert.Equal("Rear Out", GlobalFunctions.Convert_robot_wire_state_to_string(1, 1, 1));
            // An unmapped direction code still shows, with its number in parentheses.
            Assert.Equal("Unknown (7)", GlobalFunctions.Convert_robot_drive_direction_to_string(7));
            // The test version is made by swapping the prefix, so no other 'v' may stand in it.
            Assert.Equal("t601.23", GlobalFunctions.Convert_robot_software_release_id_to_string(60123, "v").Replace('v', 't'));
        }

        [Fact]
        public void ZipAll_pads_the_shorter_list()
        {
            // The third element has no partner; the padding value adds nothing to the
            // concatenation, leaving "3".
            Assert.Equal(new[] { "1a", "2b", "3" }, new[] { 1, 2, 3 }.ZipAll(new[] { "a", "b" }, (a, b) => a + b));
        }

        [Fact]
        public void A_raised_event_reaches_every_subscriber_stamped_even_when_one_throws()
        {
            List<BaseEventArgs> received = new List<BaseEventArgs>();
            System.EventHandler<BaseEventArgs> throwing = (sender, e) => throw new System.InvalidOperationException();
            System.EventHandler<BaseEventArgs> collecting = (sender, e) => received.Add(e);
            // The throwing handler is subscribed first, so the collecting one runs only if
            // Publish_event goes on after the exception.
            Publisher.Instance.Raise_custom_event += throwing;
            Publisher.Instance.Raise_custom_event += collecting;
            RobotResponseEvent raised = new RobotResponseEvent();
            Publisher.Instance.Publish_event(raised);
            Publisher.Instance.Raise_custom_event -= throwing;
            Publisher.Instance.Raise_custom_event -= collecting;
            // The event must arrive exactly once, as the same instance.
            Assert.Same(raised, Assert.Single(received.Where(e => e == raised)));
            // Publish_event must stamp the event with a publish time.
            Assert.NotEqual(default, raised.Publish_time);
        }
    }
}
