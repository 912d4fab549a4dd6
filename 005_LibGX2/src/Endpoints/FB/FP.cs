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
        /// Only checks the ID; _Frame stays null here, so PrepareData on such an instance sets Data
        /// to null.
        /// </summary>
        public FP(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.FB, (ushort)eFBCommand.FP);
            packet.Copy(this);
            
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
