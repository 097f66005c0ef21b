namespace Server.RobotAPI
{
    /// <summary>
    /// The first byte of a Bit request: what is asked of the built-in test.
    /// </summary>
    public enum BitCommand : byte { Get_inputs, Run }
}
