using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Server.Events;
using Server.RobotAPI;
using Xunit;
using static Server.GlobalVariables;

namespace Server.Tests
{
    /// <summary>
    /// The tests, calibrations and built-in tests as the Diagnostic, Robot defaults and Tests screens run them.
    /// </summary>
    [Collection("Robot")]
    public class RobotTestsTests : IDisposable
    {
        private readonly RobotFixture fixture;
        private readonly List<BaseEventArgs> events = new List<BaseEventArgs>();
        private Action<TestResultEvent> on_step = step => Manager.User_response_ready(DialogsUserButton.Ok);

        public RobotTestsTests(RobotFixture fixture)
        {
            this.fixture = fixture;
            fixture.Connect(RobotType.RS);
            Publisher.Instance.Raise_custom_event += Record;
        }

        public void Dispose()
        {
            Publisher.Instance.Raise_custom_event -= Record;
        }

        private void Record(object sender, BaseEventArgs e)
        {
            lock (events)
            {
                events.Add(e);
            }
            if (e is TestResultEvent result && result.Test.Test_state == TestState.Diagnostic)
            {
                on_step(result);
            }
        }

        private List<T> Events<T>()
        {
            lock (events)
            {
                return events.OfType<T>().ToList();
            }
        }

        private TestResultEvent Run_test(int test_id)
        {
            Manager.Cancel_diagnostic_process(false);
            Assert.True(Task.Run(() => Manager.Start_test(test_id)).Wait(5000), "the test did not end");
            return Events<TestResultEvent>().Last();
        }

        [Fact]
        public void A_test_with_a_user_step_passes_on_Ok()
        {
            Run_test(102);

            Assert.Equal(new[] { TestState.Diagnostic, TestState.Passed }, Events<TestResultEvent>().Select(e => e.Test.Test_state));
            Assert.Equal(new[] { "1", "2", "0" }, Events<UpdateTestTreeEvent>().Select(e => e.Test_tree.Command_id.ToString()));
            Assert.True(Events<UpdateTestTreeEvent>().All(e => e.Is_test && !e.Is_calibration));
            Assert.Equal("Test Pass\r\n", Events<UpdateTestTreeEvent>().Last().Test_tree.Result_value);
        }

        [Fact]
        public void Cancel_frees_the_waiting_step_and_ends_the_test_canceled()
        {
            on_step = step => ThreadPool.QueueUserWorkItem(state => { Thread.Sleep(200); Manager.Cancel_diagnostic_process(true); });

            Assert.Equal(TestState.Canceled, Run_test(102).Test.Test_state);
            Assert.Empty(Events<UpdateTestTreeEvent>());
        }

        [Fact]
        public void A_reading_out_of_range_fails_the_calibration_with_its_reason()
        {
            fixture.Robot.Telemetry["accelerometer_x_reading"] = 500;

            TestResultEvent result = Run_test(103);

            Assert.Equal(TestState.Failed, result.Test.Test_state);
            UpdateTestTreeEvent reason = Events<UpdateTestTreeEvent>().Last();
            Assert.True(reason.Is_calibration);
            Assert.Contains("500 is out of -100..100", reason.Test_tree.Result_value);
            Assert.Equal(2, Events<UpdateTestTreeEvent>().Count);
        }

        [Fact]
        public void A_passed_calibration_sets_its_flag_which_a_hardware_default_clears_and_an_unknown_default_is_refused()
        {
            Assert.True(fixture.Wait_for<FactoryDefaultEvent>(() => Manager.Robot_factory_default(FactoryDefaultType.Hardware, true, 1000, true)).Success);
            Assert.False(Manager.Robot_check_calibration_state()[0]);
            fixture.Robot.Telemetry["accelerometer_x_reading"] = 500;
            Assert.Equal(TestState.Failed, Run_test(103).Test.Test_state);
            Assert.False(Manager.Robot_check_calibration_state()[0]);
            fixture.Robot.Telemetry["accelerometer_x_reading"] = 0;
            Assert.Equal(TestState.Passed, Run_test(103).Test.Test_state);
            Assert.True(Manager.Robot_check_calibration_state()[0]);
            Assert.False(fixture.Wait_for<FactoryDefaultEvent>(() => Manager.Robot_factory_default(FactoryDefaultType.Unknown, true, 1000, true)).Success);
            Assert.True(Manager.Robot_check_calibration_state()[0]);
        }

        [Fact]
        public void A_robot_that_does_not_answer_fails_the_test()
        {
            fixture.Robot.Answering = false;

            Assert.Equal(TestState.Failed, Run_test(101).Test.Test_state);
        }

        [Fact]
        public void A_bit_run_returns_its_outputs_and_its_failures_decoded()
        {
            fixture.Robot.Telemetry["drive_left_current"] = 2500;
            fixture.Robot.Telemetry["drive_right_current"] = 500;

            Manager.Get_bit_test_input_params(1);
            Manager.Start_bit_test(1, 1, new Dictionary<int, string> { [1] = 400.0.ToString() });

            BitTestInputsEvent inputs = Events<BitTestInputsEvent>().Single();
            Assert.Equal(2, inputs.Input_names.Count);
            Assert.Equal(2000.0.ToString(), inputs.Input_values[1]);
            BitTestResultsEvent results = Events<BitTestResultsEvent>().Single();
            Assert.Equal(new[] { "Failed", "3", "2500", "500" }, results.Output_values.Where((value, index) => index == 1 || index == 2 || index >= 4));
            Assert.Equal(new[] { "Left drive motor current too high", "Right drive motor current too high" }, results.Errors_messages);
        }

        [Fact]
        public void The_error_parser_decodes_a_failure_value_of_a_named_bit()
        {
            Assert.Equal(new[] { "Drive motors BIT", "Accelerometer BIT" }, Manager.Get_robot_bits(RobotType.RK));
            Assert.Equal(new[] { "Accelerometer Y offset too large", "Unknown failure bit 2" }, Manager.Get_bit_error_messages("Accelerometer BIT", RobotType.RK, 6));
        }

        [Fact]
        public void Validation_refuses_a_test_for_another_configuration_or_a_newer_software()
        {
            RobotInfo robot = Manager.Get_robot_info();

            Assert.True(Manager.Check_robot_validation(0, robot.Software_release_id, robot.Software_test_id, robot.Api_version_id));
            Assert.True(Manager.Check_robot_validation(robot.Robot_configuration, 0, 0, 0));
            Assert.False(Manager.Check_robot_validation(robot.Robot_configuration + 1, 0, 0, 0));
            Assert.False(Manager.Check_robot_validation(0, robot.Software_release_id, robot.Software_test_id + 1, 0));
        }
    }
}
