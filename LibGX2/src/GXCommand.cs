/*
 * Defines the numeric codes the protocol uses: reply status values, endpoint identifiers and, for
 * each endpoint, the command identifiers it accepts.
 */
namespace LibGX2 {
    /// <summary>
    /// Response classes set StatusOK in their parameterless constructors, and the GX IFResponse
    /// parser refuses any other status.
    /// </summary>
    public enum eReturnStatus : int
    {
        StatusOK = 0,
        IncompleteHeader = 0x8001,
        NoEndpointCommand = 0x8002,
        InvalidHeader = 0x8003,
        UnrecognizedVersion = 0x8080,
        UnknownEndpoint = 0x8090,
        UnkownCommand = 0x8091,
        InvalidDestination = 0x80A1,
        InvalidSource = 0x80B0,
        HeaderCorrupt = 0x80C0,
        DCSNotSupported = 0x01,
        NotEnoughData = 0x9001,
        UnkownError = 0xDEAD,
        Unknown = 0xFFFF
    }

    /// <summary>
    /// Packets cast these values to ushort before storing them in EndPoint.
    /// </summary>
    public enum eEndpoints:int
    {
        GX = 0x4758,
        LE = 0x4C45,
        LC = 0x4C43,
        FB = 0x4642,
        DV = 0x4456,
        IR = 0x4952,
        KP = 0x4B50
    }

    /// <summary>
    /// Command codes repeat across endpoints (IF and SB each appear in several enums), so a command
    /// is identified only together with its endpoint, which is why CheckID takes both.
    /// </summary>
    public enum eGXCommands : int
    {
        IF = 0x4946,
        EL = 0x454C,
        DV = 0x4456,
        EC = 0x4543
    }

    public enum eDVCommand : int
    {
        RE = 0x5245,
        XX = 0x5858
    }

    public enum eLCCommand : int
    {
        SH = 0x5348,
        SC = 0x5343,
        SB = 0x5342,
        DB = 0x4442,
        DC = 0x4443,
        DH = 0x4448,
        RB = 0x5242,
        RC = 0x5243,
        RH = 0x5248,
        IF = 0x4946
    }

    public enum eFBCommand : int
    {
        FP = 0x4650,
        FG = 0x4647,
        GM = 0x474d,
        GS = 0x4753
    }
    
    public enum eLECommand : int
    {
        SB = 0x5342
    }

    public enum eKPCommand : int
    {
        SB = 0x5342,
        IF = 0x4946
    }

    public enum eIRCommand : int
    {
        IF = 0x4946,
        MO = 0x4D4F
    }

}
