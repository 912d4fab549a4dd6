/*
 * Builds the Session-endpoint CreateSession request that DriverCoreClient.CreateSession sends and
 * waits on; its reply goes to SessionCreated, which yields the new session id. The display id and
 * name are kept in fields and encoded only when PrepareData runs.
 */
using System;
using System.Text;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class CreateSession : GXPacket
    {
        private int _displayID;

        /// <summary>
        /// The only constructor always replaces this default, even with null, and a null name makes
        /// PrepareData throw when encoding it.
        /// </summary>
        private string _sessionName = "Unknown client";
        public int DisplayID
        {
            get
            {
                return _displayID;
            }
            set
            {
                _displayID = value;
            }
        }

        public String SessionName
        {
            get
            {
                return _sessionName;
            }
            set
            {
                _sessionName = value;
            }
        }

        public CreateSession(int displayID, string sessionName)
        {
            _sessionName = sessionName;
            _displayID = displayID;
        }

       
        public override void PrepareData()
        {
            EndPoint  = MessageIDs.EndPoints.Session      ;
            Command = MessageIDs.Session.Requests.CreateSession    ; 
            
          
            // Layout: display id big-endian in 2 bytes, name length in 2 bytes, then the UTF-8
            // name. Only the low 16 bits of each are sent; for example "ab" on display 3 gives 00
            // 03 00 02 'a' 'b'.
            byte[] names = System.Text.Encoding.UTF8.GetBytes(_sessionName);
            Data = new Byte[4 + names.Length];
            Data[0] = (Byte)((_displayID & 0xFF00) >> 8);
            Data[1] = (Byte)((_displayID & 0x00FF) >> 0);
            // names.Length is the UTF-8 byte count, so a character such as "é" adds 2 to it.
            Data[2] = (Byte)( names.Length >> 8 );
            Data[3] = (Byte)(names.Length & 0x00FF);
            System.Array.Copy(names, 0, Data, 4, names.Length);
        }
    }
}
