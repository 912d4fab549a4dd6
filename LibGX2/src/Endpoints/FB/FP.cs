namespace LibGX2.Endpoints.FB
{
    /// <summary>
    /// Sends a packet to the FB endpoint, containing a frame.
    /// </summary>
    public class FP : GXPacket
    {
        /// <summary>
        /// The array is kept by reference, so changes made before PrepareData runs are sent.
        /// </summary>
        private byte[] _Frame;

        public FP(byte[] frame)
        {
            EndPoint = (ushort)eEndpoints.FB;
            Command = (ushort)eFBCommand.FP;
            _Frame = frame;
        }

        /// <summary>
        /// Checks the ID and takes the packet's data as the frame.
        /// </summary>
        public FP(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.FB, (ushort)eFBCommand.FP);
            packet.Copy(this);
            _Frame = Data;
        }

        /// <summary>
        /// Inserts the frame into the data field.
        /// </summary>
        public override void PrepareData()
        {
            this.Data = _Frame;
        }
    }
}
