using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Server.Events;
using Server.RobotAPI;
using Server.Serial_Connection;
using static Server.GlobalVariables;

namespace Server
{
    /// <summary>
    /// The tests and calibrations of the tests table, run with the robot step by step while the
    /// user answers the screen's dialog, the robot's built-in tests (BIT) and its calibration flags.
    /// </summary>
    public static partial class Manager
    {
        #region Variables
        private const string Tests_file = "Tests.xml";

        /// <summary>
        /// Set by the user's answer to the step that waits for it.
        /// </summary>
        private static readonly ManualResetEvent user_response = new ManualResetEvent(false);

        /// <summary>
        /// The cancel of the running test; null when none runs, so a cancel then does nothing.
        /// </summary>
        private static CancellationTokenSource running_test;

        /// <summary>
        /// The robot's calibration flags as it last reported them: bit i set when the calibration
        /// whose Indication_id is i is done.
        /// </summary>
        internal static int Calibration_flags;

        private static Task bit_requests = Task.CompletedTask;
        #endregion

        #region Tests table
        /// <summary>
        /// The table is one XmlSerializer List&lt;TestType&gt;, each field an attribute so that a
        /// row reads on one line. The serializer is built once: one built with overrides is not
        /// cached by the framework, and the table is read on every connect.
        /// </summary>
        private static readonly Lazy<XmlSerializer> tests_serializer = new Lazy<XmlSerializer>(() =>
        {
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            foreach (Type type in new[] { typeof(TestType), typeof(TestCommandType) })
            {
                foreach (FieldInfo field in type.GetFields().Where(field => field.FieldType != typeof(List<TestCommandType>)))
                {
                    overrides.Add(type, field.Name, new XmlAttributes { XmlAttribute = new XmlAttributeAttribute() });
                }
            }
            return new XmlSerializer(typeof(List<TestType>), overrides);
        });

        static partial void Load_tests_table()
        {
            using (FileStream file = File.OpenRead(Shipped_file(Tests_file)))
            {
                Tests_table = (List<TestType>)tests_serializer.Value.Deserialize(file);
            }
        }

        /// <summary>
        /// A row with configuration 0 suits every configuration, otherwise only its own; the robot's
        /// software (release.test) and API version must be at least the row's.
        /// </summary>
        public static bool Check_robot_validation(int robot_configuration, int software_release_id, int software_test_id, int api_version_id)
        {
            RobotInfo robot = Get_robot_info();
            return robot != null
                && (robot_configuration == 0 || robot_configuration == robot.Robot_configuration)
                && (robot.Software_release_id > software_release_id || robot.Software_release_id == software_release_id && robot.Software_test_id >= software_test_id)
                && robot.Api_version_id >= api_version_id;
        }
        #endregion

        #region Tests and calibrations
        // A Test_command request is the int test-command code (the command's Api_message_type);
        // the robot answers with the long reading.
        // A Calibration_state request is empty, or the int Indication_id of a calibration that has
        // just passed, which the robot then keeps as done; the robot answers with its int flags.

        /// <summary>
        /// Runs the commands of a test or calibration in turn; it stops at the first reading out of
        /// its range. The final TestResultEvent (Passed, Failed or Canceled) comes on every path:
        /// the screen's process dialog closes only on it.
        /// </summary>
        public static void Start_test(int test_id)
        {
            CancellationTokenSource cancel = new CancellationTokenSource();
            Interlocked.Exchange(ref running_test, cancel)?.Cancel();
            TestType row = Tests_table?.Find(test_row => test_row.Test_id == test_id);
            TestType test = row ?? new TestType { Test_id = test_id, Button_text = "Test " + test_id };
            string fail_reason = "The test is not in the tests table";
            TestState state = TestState.Failed;
            try
            {
                if (row != null)
                {
                    state = Run_test_commands(test, cancel.Token, out fail_reason);
                }
            }
            catch (Exception ex)
            {
                Catch_exception(ex, nameof(Start_test));
                fail_reason = ex.Message;
            }
            finally
            {
                Interlocked.CompareExchange(ref running_test, null, cancel);
                if (cancel.IsCancellationRequested)
                {
                    state = TestState.Canceled;
                }
                else
                {
                    // The result row (command 0: the table's commands count from 1); the calibration screen
                    // shows as fail reason a last result other than "Test Pass".
                    Publish_test_tree(test, new TestCommandType { Command_id = 0, Command_name = "Result", Result_name = "Result" },
                        state == TestState.Passed ? "Test Pass\r\n" : fail_reason + "\r\n");
                }
                Publish_test_result(test, state, test.Button_text + " " + state.ToString().ToLower() + (state == TestState.Failed ? ":\n" + fail_reason : ""), null);
            }
        }

        private static TestState Run_test_commands(TestType test, CancellationToken cancel, out string fail_reason)
        {
            fail_reason = null;
            foreach (TestCommandType command in test.Test_commands)
            {
                if (!string.IsNullOrEmpty(command.User_message))
                {
                    user_response.Reset();
                    Publish_test_result(test, TestState.Diagnostic, command.User_message, command.Image_path);
                    WaitHandle.WaitAny(new[] { user_response, cancel.WaitHandle });
                }
                if (cancel.IsCancellationRequested)
                {
                    return TestState.Canceled;
                }
                byte[] answer = Send_request(ApiMessageId.Test_command, Protocol.Payload(w => w.Write(command.Api_message_type)), Robot_timeout_ms);
                if (answer == null)
                {
                    fail_reason = command.Command_name + ": the robot does not answer";
                    return TestState.Failed;
                }
                long reading = Protocol.Reader(answer).ReadInt64();
                Publish_test_tree(test, command, reading.ToString());
                if (reading < command.Min_value || reading > command.Max_value)
                {
                    fail_reason = $"{command.Result_name} {reading} is out of {command.Min_value}..{command.Max_value}";
                    return TestState.Failed;
                }
            }
            // The robot keeps the calibration flags, but only the program judges the readings.
            if (test.Show_in_calibrations && !Request_calibration_flags(Protocol.Payload(w => w.Write(test.Indication_id))))
            {
                fail_reason = test.Button_text + ": the robot does not answer";
                return TestState.Failed;
            }
            return TestState.Passed;
        }

        /// <summary>
        /// The steps show Ok and Cancel, and Cancel goes to Cancel_diagnostic_process: any answer
        /// that comes here lets the waiting step go on.
        /// </summary>
        public static void User_response_ready(DialogsUserButton button)
        {
            user_response.Set();
        }

        /// <summary>
        /// Stops the running test and frees its waiting step; nothing runs, nothing happens. The
        /// screens pass true or false before a run and true to stop one: both cancel alike.
        /// </summary>
        public static void Cancel_diagnostic_process(bool stop_test = false)
        {
            running_test?.Cancel();
        }

        /// <summary>
        /// The test in the event is a copy: the row itself is the screens' table too.
        /// </summary>
        private static void Publish_test_result(TestType test, TestState state, string message, string image_path)
        {
            Publisher.Instance.Publish_event(new TestResultEvent
            {
                User_message = message,
                Image_path = image_path,
                Ok_button_text = DialogsUserButton.Ok,
                Cancel_button_text = DialogsUserButton.Cancel,
                Test = new TestType { Test_id = test.Test_id, Button_text = test.Button_text, Test_state = state }
            });
        }

        private static void Publish_test_tree(TestType test, TestCommandType command, string value)
        {
            Publisher.Instance.Publish_event(new UpdateTestTreeEvent
            {
                Is_test = test.Show_in_tests,
                Is_calibration = test.Show_in_calibrations,
                Test_tree = new TestTreeType
                {
                    Test_id = test.Test_id, Command_id = command.Command_id, Test_Name = test.Button_text, Command_Name = command.Command_name,
                    Result_Name = command.Result_name, Result_value = value,
                    Result_min_value = command.Command_id == 0 ? "" : command.Min_value.ToString(), Result_max_value = command.Command_id == 0 ? "" : command.Max_value.ToString()
                }
            });
        }

        /// <summary>
        /// Asks the robot for its calibration flags. The Robot defaults screen keeps the answer as
        /// Calibrations_state: each Indication_id's calibration done or not, its button green or red.
        /// </summary>
        public static Dictionary<int, bool> Robot_check_calibration_state()
        {
            Request_calibration_flags(null);
            return Enumerable.Range(0, 32).ToDictionary(bit => bit, bit => (Calibration_flags >> bit & 1) != 0);
        }

        /// <summary>
        /// False when the robot does not answer; the flags then stay as last reported.
        /// </summary>
        private static bool Request_calibration_flags(byte[] payload)
        {
            byte[] answer = Send_request(ApiMessageId.Calibration_state, payload);
            if (answer != null)
            {
                Calibration_flags = Protocol.Reader(answer).ReadInt32();
            }
            return answer != null;
        }
        #endregion

        #region Built-in tests
        // A Bit request starts with the BitCommand byte, then the int BIT id:
        //   Get_inputs                                   -> int n, n x (string input name, double default)
        //   Run, int repeats, int n, n x (int input, double value changed from its default)
        //                                                -> int failure bits, int n, n x (string output name, double value)

        /// <summary>
        /// The BIT requests run one after another off the caller's thread, each event coming as the
        /// robot answers: the screen notes the chosen test only after asking for its inputs, and a
        /// run's results lie over the inputs it asked for just before.
        /// </summary>
        private static void Queue_bit_request(Action request)
        {
            lock (lockObj)
            {
                bit_requests = bit_requests.ContinueWith(previous =>
                {
                    try
                    {
                        request();
                    }
                    catch (Exception ex)
                    {
                        Catch_exception(ex, nameof(Queue_bit_request));
                    }
                }, TaskScheduler.Default);
            }
        }

        public static void Get_bit_test_input_params(int test_id)
        {
            Queue_bit_request(() =>
            {
                BitTestInputsEvent inputs = new BitTestInputsEvent { Input_names = new List<string>(), Input_values = new List<string>() };
                byte[] answer = Send_request(ApiMessageId.Bit, Protocol.Payload(w => { w.Write((byte)BitCommand.Get_inputs); w.Write(test_id); }));
                if (answer != null)
                {
                    Read_named_values(Protocol.Reader(answer), inputs.Input_names, inputs.Input_values);
                }
                Publisher.Instance.Publish_event(inputs);
            });
        }

        /// <summary>
        /// The Tests tab shows output 1 and outputs from 4 on; outputs 0 to 3 are the test's own
        /// (id, result, failure bits, repeats), the robot's outputs follow.
        /// </summary>
        public static void Start_bit_test(int repeats, int test_id, Dictionary<int, string> changed_params = null)
        {
            changed_params = changed_params ?? new Dictionary<int, string>();
            Queue_bit_request(() =>
            {
                BitTestResultsEvent results = new BitTestResultsEvent { Output_names = new List<string>(), Output_values = new List<string>(), Errors_messages = new List<string>() };
                byte[] answer = Send_request(ApiMessageId.Bit, Protocol.Payload(w =>
                {
                    w.Write((byte)BitCommand.Run);
                    w.Write(test_id);
                    w.Write(repeats);
                    w.Write(changed_params.Count);
                    foreach (KeyValuePair<int, string> input in changed_params)
                    {
                        w.Write(input.Key);
                        w.Write(double.Parse(input.Value));
                    }
                }), Robot_timeout_ms);
                if (answer == null)
                {
                    results.Errors_messages.Add("The robot does not answer");
                }
                else
                {
                    BinaryReader reader = Protocol.Reader(answer);
                    int failure = reader.ReadInt32();
                    results.Output_names.AddRange(new[] { "Test id", "Result", "Failure bits", "Repeats" });
                    results.Output_values.AddRange(new[] { test_id.ToString(), failure == 0 ? "Passed" : "Failed", failure.ToString(), repeats.ToString() });
                    Read_named_values(reader, results.Output_names, results.Output_values);
                    results.Errors_messages = Bit_errors(Bit_tests(Connected_robot_type).FirstOrDefault(bit => bit.Test_commands.Exists(command => command.Api_message_type == test_id)), failure);
                }
                Publisher.Instance.Publish_event(results);
            });
        }

        private static void Read_named_values(BinaryReader reader, List<string> names, List<string> values)
        {
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                names.Add(reader.ReadString());
                values.Add(reader.ReadDouble().ToString());
            }
        }

        /// <summary>
        /// The built-in tests of a robot type by name, for the error parser.
        /// </summary>
        public static List<string> Get_robot_bits(RobotType robot_type)
        {
            return Bit_tests(robot_type).Select(bit => bit.Button_text).ToList();
        }

        public static List<string> Get_bit_error_messages(string test_type, RobotType robot_type, int failure_value)
        {
            return Bit_errors(Bit_tests(robot_type).FirstOrDefault(bit => bit.Button_text == test_type), failure_value);
        }

        /// <summary>
        /// The error parser works with no robot too, before any connect has read the table.
        /// </summary>
        private static IEnumerable<TestType> Bit_tests(RobotType robot_type)
        {
            if (Tests_table == null)
            {
                Load_tests_table();
            }
            return Tests_table.Where(row => row.Robot_type == (int)robot_type && (row.Show_in_bit_test || row.Show_in_bit_calibration));
        }

        /// <summary>
        /// One message per failure bit set: the message of the BIT's command with that bit as its id.
        /// </summary>
        private static List<string> Bit_errors(TestType bit, int failure_value)
        {
            return Enumerable.Range(0, 32).Where(index => (failure_value >> index & 1) != 0)
                .Select(index => bit?.Test_commands.Find(command => command.Command_id == index)?.User_message ?? "Unknown failure bit " + index).ToList();
        }
        #endregion
    }
}
