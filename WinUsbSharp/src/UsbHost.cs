/*
 * Declares interop types for USB access: a pipe-type enum and two structs with sequential,
 * one-byte-packed layout. The structs mirror the USB standard device descriptor and the 8-byte
 * setup packet, so they map byte for byte onto native buffers.
 */
using System;
using System.Runtime.InteropServices;

namespace WinUsbSharp
{
    /// <summary>
    /// Fields follow the USB device descriptor order and total 18 bytes with no padding.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct UsbDeviceDescriptor
    {
        internal readonly Byte bLength;
        internal readonly Byte bDescriptorType;
        internal readonly UInt16 bcdUSB;
        internal Byte bDeviceClass;
        internal Byte bDeviceSubClass;
        internal Byte bDeviceProtocol;
        internal Byte bMaxPacketSize;
        internal UInt16 idVendor;
        internal UInt16 idProduct;
        internal UInt16 bcdDevice;
        internal Byte iManufacturer;
        internal Byte iProduct;
        internal Byte iSerialNumber;
        internal Byte bNumConfigurations;
    }

    /// <summary>
    /// Members take the implicit values 0 to 3 in declared order, so reordering them changes their
    /// values.
    /// </summary>
    public enum UsbPipeType
    {
        UsbdPipeTypeControl,
        UsbdPipeTypeIsochronous,
        UsbdPipeTypeBulk,
        UsbdPipeTypeInterrupt
    }

    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct WinUsb_Setup_Packet
    {
        public Byte RequestType;
        public Byte Request;
        public UInt16 Value;
        public UInt16 Index;
        public UInt16 Length;
    }

}
