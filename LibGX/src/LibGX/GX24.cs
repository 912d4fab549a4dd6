/*
 * Declares numeric codes: a backlight type for LibGX, and endpoint, command and return-status
 * codes for LibGX2. Endpoint and command values pack two ASCII characters into one integer, with
 * the first character in the high byte. The same value recurs across command enums, so a command
 * code is distinct only together with its endpoint.
 */
namespace LibGX
{
    public enum eBacklightType
    {
        None = 0,
        Mono = 1,
        RGB = 0x18
    }
}

namespace LibGX2
{
    public enum eEndpoints
    {
        /// <summary>
        /// 'G' is 0x47 and 'X' is 0x58, so GX is 0x4758; splitting the value into its high and low
        /// bytes gives back the letters.
        /// </summary>
        GX = ('G' << 8) | 'X',
        LC = ('L' << 8) | 'C',
        FB = ('F' << 8) | 'B',
        DV = ('D' << 8) | 'V',
        IR = ('I' << 8) | 'R',
    }

    public enum eReturnStatus
    {
        /// <summary>
        /// Most error codes set the 0x8000 bit, but DCSNotSupported, at 0x01, does not.
        /// </summary>
        StatusOK = 0x0000,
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
        Unknown = 0xFFFF,
    };

    public enum eIRCommand
    {
        IF = ('I' << 8) | 'F',
        MO = ('M' << 8) | 'O',
    }

    public enum eLCCommand
    {
        SH = ('S' << 8) | 'H',
        SC = ('S' << 8) | 'C',
        SB = ('S' << 8) | 'B',
        DB = ('D' << 8) | 'B',
        DC = ('D' << 8) | 'C',
        DH = ('D' << 8) | 'H',
        RB = ('R' << 8) | 'B',
        RC = ('R' << 8) | 'C',
        RH = ('R' << 8) | 'H',
        IF = ('I' << 8) | 'F',
    }

    public enum eFBCommand
    {
        FP = ('F' << 8) | 'P',
        FG = ('F' << 8) | 'G',
        GM = ('G' << 8) | 'M',
        GS = ('G' << 8) | 'S',
    }

    public enum eDVCommand
    {
        RE = ('R' << 8) | 'E',
        XX = ('X' << 8) | 'X',
    }

    public enum eGXCommands
    {
        IF = ('I' << 8) | 'F',
        EL = ('E' << 8) | 'L',
        DV = ('D' << 8) | 'V',
        EC = ('E' << 8) | 'C',
    }
}
