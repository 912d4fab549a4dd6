// STAND-IN for a GX2 panel: the device end of the GX protocol that DriverCore's GX2Display speaks over
// USB. The native stand-in (stubs/native, libwinusb.so) carries the USB pipes to this program over TCP
// on 127.0.0.1. It answers the requests GX2Display makes (GX/EC echo, GX/DV, FB/GM, LC/RC, LC/RH) and
// keeps what it is sent where it can be seen: the last FB/FP frame in gx2.frame (1 bit a pixel, rows of
// width/8 bytes), and contrast (LC/SC), backlight (LC/SH) and brightness (LC/SB) in gx2.state, in its folder.
// Usage: GX2Panel.exe [port], default 9987 (the GX2PANEL_PORT of the native stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LibGX2;
using LibGX2.Endpoints.FB;
using LibGX2.Endpoints.GX;

namespace GX2Panel
{
    static class Program
    {
        const int Width = 240, Height = 64;
        static readonly byte[] DefaultBacklight = { 0, 128, 255 };
        const byte DefaultContrast = 200;
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        static SortedDictionary<string, string> state = new SortedDictionary<string, string>();

        static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 9987);
            listener.Start();
            Console.WriteLine("GX2 panel stand-in on {0}", listener.LocalEndpoint);
            while (true)
            {
                using (TcpClient host = listener.AcceptTcpClient())
                {
                    Console.WriteLine("Host connected");
                    Serve(new GXProtocol(host.GetStream()));
                    Console.WriteLine("Host gone");
                }
            }
        }

        static void Serve(GXProtocol protocol)
        {
            while (true)
            {
                GXPacket request;
                try
                {
                    request = protocol.ReadPacket();
                }
                catch (GXDeserialisationException)
                {
                    continue;
                }
                if (protocol.Disconnected) return;
                if (request == null || request.EndPoint == null) continue;

                GXPacket reply = new GXPacket();
                reply.TransactionID = request.TransactionID;
                reply.ReturnStatus = eReturnStatus.StatusOK;
                string name = Name(request.EndPoint.Value) + "/" + Name(request.Command.Value);
                switch (name)
                {
                    case "GX/EC": reply.Data = request.Data; break;
                    case "GX/DV":
                        DVResponse device = new DVResponse();
                        device.Fields["MA"] = "Stand-in";
                        device.Fields["PR"] = "GX2";
                        device.TransactionID = request.TransactionID;
                        reply = device;
                        break;
                    case "FB/GM":
                        GMResponse mode = new GMResponse();
                        mode.Fields["W"] = Width.ToString();
                        mode.Fields["H"] = Height.ToString();
                        mode.TransactionID = request.TransactionID;
                        reply = mode;
                        break;
                    case "LC/RC": reply.Data = new[] { DefaultContrast }; break;
                    case "LC/RH": reply.Data = DefaultBacklight; break;
                    case "FB/FP": File.WriteAllBytes(Path.Combine(Folder, "gx2.frame"), request.Data); break;
                    case "LC/SC": Keep("contrast", request.Data); break;
                    case "LC/SH": Keep("backlight", request.Data); break;
                    case "LC/SB": Keep("brightness", request.Data); break;
                    default: reply.ReturnStatus = eReturnStatus.UnkownCommand; break;
                }
                // Frames are sent with transaction 0xFFFF: nobody waits for an answer to them.
                if (request.TransactionID != null && request.TransactionID != 0xFFFF)
                    protocol.WritePacket(reply);
            }
        }

        static void Keep(string key, byte[] data)
        {
            state[key] = string.Join(",", Array.ConvertAll(data, b => b.ToString()));
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> entry in state)
                lines.Add(entry.Key + "=" + entry.Value);
            File.WriteAllLines(Path.Combine(Folder, "gx2.state"), lines);
        }

        /// <summary>Endpoints and commands are two ASCII letters.</summary>
        static string Name(ushort id)
        {
            return new string(new[] { (char)(id >> 8), (char)(id & 0xFF) });
        }
    }
}
