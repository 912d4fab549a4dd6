/*
 * Builds a configuration-endpoint packet requesting a driver's configuration panel for a 16-bit
 * id. DriverCoreClient.GetConfigPanel decodes the reply data as UTF-8 text.
 */
using System;
using LibGX2;

namespace LibDriverCoreClient.Messages.Requests.Configuration
{
  public class GetConfigPanel : GXPacket
  {
    UInt16 _DriverID;

    public UInt16 DriverID
    {
      get { return _DriverID; }
      set { _DriverID = value; }
    }

    public GetConfigPanel()
    {
      _DriverID = 0xFFFF;
    }
    public GetConfigPanel(UInt16 driverID)
    {
      _DriverID = driverID;
    }
    /// <summary>
    /// Payload is the id in two bytes; the header is set here too.
    /// </summary>
    public override void PrepareData()
    {
      Byte[] payload = new Byte[2];
      DriverCore.Tools.Int16toArray(_DriverID, payload, 0);

      this.EndPoint = DriverCore.MessageIDs.EndPoints.Configuration;
      this.Command = DriverCore.MessageIDs.Configuration.Requests.DriverGetConfigPanel;
      this.Data = payload;
    }
  }
}
