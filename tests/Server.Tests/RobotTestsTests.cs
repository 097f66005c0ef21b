/*
 * Starts Manager's tests, calibrations, factory defaults and built-in tests on a robot connected
 * anew for each test, and checks the events they publish. Record keeps every event and, when a
 * test result reports a Diagnostic step, calls on_step, which by default presses Ok for the user.
 * A test can swap on_step to cancel instead. Run_test starts a test on a pool thread with a 5 s
 * limit and returns the last result recorded, so the assertions read the outcome and the events in
 * the order they came.
 */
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
            // Each test gets a fresh RS robot; subscribing after Connect keeps connection events
            // out of the record.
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
            // Only Diagnostic steps wait for a user answer, so only they call on_step.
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
            // Called with false to clear any cancel left by an earlier run before the next one
            // starts.
            Manager.Cancel_diagnostic_process(false);
            // Wait returns false after 5 s, so a test stuck waiting fails the assert instead of
            // hanging the run.
            Assert.True(Task.Run(() => Manager.Start_test(test_id)).Wait(5000), "the test did not end");
            return Events<TestResultEvent>().Last();
        }

        [Fact]
        public void A_test_with_a_user_step_passes_on_Ok()
        {
            Run_test(102);

            // Test 102 has one user step, answered Ok, and then passes.
            Assert.Equal(new[] { TestState.Diagnostic, TestState.Passed }, Events<TestResultEvent>().Select(e => e.Test.Test_state));
            // Its tree updates come for command ids 1 and 2 and end with 0, the last one holding
            // the result text.
            Assert.Equal(new[] { "1", "2", "0" }, Events<UpdateTestTreeEvent>().Select(e => e.Test_tree.Command_id.ToString()));
            Assert.True(Events<UpdateTestTreeEvent>().All(e => e.Is_test && !e.Is_calibration));
            Assert.Equal("Test Pass\r\n", Events<UpdateTestTreeEvent>().Last().Test_tree.Result_value);
        }

        [Fact]
        public void Cancel_frees_the_waiting_step_and_ends_the_test_canceled()
        {
            // The cancel is queued for 200 ms later on another thread, so Record returns and the
            // step is already waiting when the cancel arrives.
            on_step = step => ThreadPool.QueueUserWorkItem(state => { Thread.Sleep(200); Manager.Cancel_diagnostic_process(true); });

            Assert.Equal(TestState.Canceled, Run_test(102).Test.Test_state);
            Assert.Empty(Events<UpdateTestTreeEvent>());
        }

        [Fact]
        public void A_reading_out_of_range_fails_the_calibration_with_its_reason()
        {
            // 500 lies outside the calibration's range of -100..100, as the reason text shows.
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
            // A hardware default clears calibration flag 0.
            Assert.True(fixture.Wait_for<FactoryDefaultEvent>(() => Manager.Robot_factory_default(FactoryDefaultType.Hardware, true, 1000, true)).Success);
            Assert.False(Manager.Robot_check_calibration_state()[0]);
            fixture.Robot.Telemetry["accelerometer_x_reading"] = 500;
            // A failed calibration leaves the flag clear; with the reading back at 0 it passes and
            // sets the flag.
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
            // With no answers the test fails rather than waiting past Run_test's limit.
            fixture.Robot.Answering = false;

            Assert.Equal(TestState.Failed, Run_test(101).Test.Test_state);
        }

        [Fact]
        public void A_bit_answers_off_the_calling_thread_runs_with_an_edited_input_and_fails_with_its_message()
        {
            fixture.Connect(RobotType.Aerix);
            fixture.Robot.Telemetry["bumper_x_reading"] = 150;
            // The match predicates accept only events raised on a thread other than this one, so
            // both events must be raised off the calling thread.
            int caller = Environment.CurrentManagedThreadId;
            Dictionary<int, string> edited = new Dictionary<int, string> { [0] = 200.0.ToString() };

            // As the screen: the first press asks for the inputs, the next one asks again and runs.
            BitTestInputsEvent inputs = fixture.Wait_for<BitTestInputsEvent>(() => Manager.Get_bit_test_input_params(1), e => Environment.CurrentManagedThreadId != caller);
            BitTestResultsEvent passed = fixture.Wait_for<BitTestResultsEvent>(() => { Manager.Get_bit_test_input_params(1); Manager.Start_bit_test(1, 1, edited); },
                e => Environment.CurrentManagedThreadId != caller);
            fixture.Robot.Telemetry["bumper_y_reading"] = -300;
            BitTestResultsEvent failed = fixture.Wait_for<BitTestResultsEvent>(() => Manager.Start_bit_test(1, 1, edited));

            Assert.Equal(new[] { "Max bumper_x_reading", "Max bumper_y_reading", "Max bumper_z_reading" }, inputs.Input_names);
            // The default X limit is 100, below the reading of 150; the run passes with the edited
            // limit of 200.
            Assert.Equal(100.0.ToString(), inputs.Input_values[0]);
            // A run's results come after the inputs asked for before it: the screen lays them over the inputs.
            Assert.Equal(new[] { typeof(BitTestInputsEvent), typeof(BitTestInputsEvent), typeof(BitTestResultsEvent), typeof(BitTestResultsEvent) },
                Events<BaseEventArgs>().Where(e => e is BitTestInputsEvent || e is BitTestResultsEvent).Select(e => e.GetType()));
            // Only indexes 1, 2 and 4 onward are compared: the status, index 2, then the readings,
            // which are 150, 0, 0 for the passing run.
            Assert.Equal(new[] { "Passed", "0", "150", "0", "0" }, passed.Output_values.Where((value, index) => index == 1 || index == 2 || index >= 4));
            Assert.Empty(passed.Errors_messages);
            Assert.Equal(new[] { "Failed", "2", "150", "-300", "0" }, failed.Output_values.Where((value, index) => index == 1 || index == 2 || index >= 4));
            // The Y reading of -300 fails the run with one error message.
            Assert.Equal(new[] { "Bumper Y reading too large" }, failed.Errors_messages);
        }

        [Fact]
        public void The_error_parser_decodes_a_failure_value_of_a_named_bit()
        {
            Assert.Equal(new[] { "Front wheel BIT", "Rain sensor BIT", "Wire off BIT", "UI BIT" }, Manager.Get_robot_bits(RobotType.LE));
            // 10 is binary 1010, with bits 1 and 3 set; each set bit gives a message, and bit 3
            // has no name for Charge BIT on Axis.
            Assert.Equal(new[] { "Charge current too high off the station", "Unknown failure bit 3" }, Manager.Get_bit_error_messages("Charge BIT", RobotType.Axis, 10));
        }

        [Fact]
        public void Validation_refuses_a_test_for_another_configuration_or_a_newer_software()
        {
            RobotInfo robot = Manager.Get_robot_info();

            // A configuration or version of 0 is accepted in place of the robot's own, as the
            // first two calls show.
            Assert.True(Manager.Check_robot_validation(0, robot.Software_release_id, robot.Software_test_id, robot.Api_version_id));
            Assert.True(Manager.Check_robot_validation(robot.Robot_configuration, 0, 0, 0));
            // A different configuration, or a test id above the robot's, is refused.
            Assert.False(Manager.Check_robot_validation(robot.Robot_configuration + 1, 0, 0, 0));
            Assert.False(Manager.Check_robot_validation(0, robot.Software_release_id, robot.Software_test_id + 1, 0));
        }
    }
}
