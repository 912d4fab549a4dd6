/*
 * Wraps Win32 SetupAPI and HID calls to list device interface paths and open them. FindHidDevices
 * gets the HID interface class GUID and passes it to FindDevice, which walks the present
 * interfaces by index and collects each device path. OpenDevice opens a path for shared read and
 * write. GetVidPid opens a path, reads its HID attributes and closes it again.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DriverCore.RawUsb
{
    /// <summary>
    /// Implements some hardware related tasks that we need.
    /// </summary>
    class Hardware
    {

        /// <summary>
        /// -1 is the handle value CreateFile returns on failure; callers compare against this
        /// field.
        /// </summary>
        public static IntPtr INVALID_HANDLE = new IntPtr((int)-1);

        /// <summary>
        /// Lists the names of all the HID devices.
        /// </summary>
        /// <returns>A list of filenames.</returns>
        public static List<string> FindHidDevices()
        {
            Guid HidGuid = new Guid();
            Win32.HidD_GetHidGuid(ref HidGuid);

            return FindDevice(HidGuid);
        }

        /// <summary>
        /// Returns false with both IDs 0 when the device cannot be opened or its attributes cannot
        /// be read. Once the device is opened, its handle is closed in both cases.
        /// </summary>
        public static bool GetVidPid(string FileName, out int Vid, out int Pid)
        {
            bool HasData = false;
            Vid = 0;
            Pid = 0;

            IntPtr device = OpenDevice(FileName);

            if (device != INVALID_HANDLE)
            {
                Win32.HIDD_ATTRIBUTES attrib = new Win32.HIDD_ATTRIBUTES();
                if (Win32.HidD_GetAttributes(device, ref attrib) != 0)
                {
                    Vid = attrib.VendorID;
                    Pid = attrib.ProductID;
                    HasData = true;
                }

                Win32.CloseHandle(device);
            }
            return HasData;
            
        }

        /// <summary>
        /// The caller owns the returned handle and must close it; failure yields INVALID_HANDLE.
        /// </summary>
        public static IntPtr OpenDevice(string FileName)
        {
           return Win32.CreateFile(FileName,
                                Win32.FileAccessFlags.GENERIC_READ | Win32.FileAccessFlags.GENERIC_WRITE,
                                Win32.FileShareFlags.FILE_SHARE_READ | Win32.FileShareFlags.FILE_SHARE_WRITE,
                               0,
                               Win32.OpenFlags.OPEN_EXISTING,
                               0,
                               0);
        }

        /// <summary>
        /// Returns a list of file names for a specified device interface.
        /// </summary>
        /// <param name="DeviceInterface">Device Interface Guid</param>
        /// <returns>Returns a List of filenames</returns>
        public static unsafe List<string> FindDevice(Guid DeviceInterface)
        {
            List<string> results = new List<string>();

            IntPtr DevInfoHandle = Win32.SetupDiGetClassDevs(ref DeviceInterface, null, null,
                                       Win32.ClassDevsFlags.DIGCF_PRESENT |
                                       Win32.ClassDevsFlags.DIGCF_DEVICEINTERFACE);

            if (DevInfoHandle != Win32.INVALID_HANDLE)
            {

                int DntIndex = 0;
                int Result = -1;

                // The loop ends when SetupDiEnumDeviceInterfaces returns 0, which happens after
                // the last index or on an error.
                while (Result != 0)
                {
                    Win32.SP_DEVICE_INTERFACE_DATA DevInfo = new Win32.SP_DEVICE_INTERFACE_DATA();
                    DevInfo.cbSize = sizeof(Win32.SP_DEVICE_INTERFACE_DATA);

                    Result = Win32.SetupDiEnumDeviceInterfaces(DevInfoHandle, 0, ref DeviceInterface, DntIndex, ref DevInfo);

                    if (Result != 0)
                    {
                        int Size = 512;

                        // Called with no buffer only so Size is filled with the required length;
                        // its return value is overwritten below.
                        int Detail = Win32.SetupDiGetDeviceInterfaceDetail(DevInfoHandle,
                                                            ref DevInfo,
                                                            IntPtr.Zero,
                                                            0,
                                                            ref Size,
                                                            IntPtr.Zero);


                        Win32.PSP_DEVICE_INTERFACE_DETAIL_DATA DevDetail = new Win32.PSP_DEVICE_INTERFACE_DETAIL_DATA();
                        DevDetail.cbSize = 5;

                        Detail = Win32.SetupDiGetDeviceInterfaceDetail(DevInfoHandle,
                                                            ref DevInfo,
                                                            ref DevDetail,
                                                            Size,
                                                            IntPtr.Zero,
                                                            IntPtr.Zero);

                        // An interface whose detail cannot be read is passed by; the rest are
                        // still listed.
                        if (Detail != 0)
                            results.Add(DevDetail.DevicePath);

                        // The index advances for every enumerated interface, listed or not.
                        DntIndex++;
                    }
                }

                // The device info list is freed after the walk, and only when it was obtained.
                Win32.SetupDiDestroyDeviceInfoList(DevInfoHandle);
            }

            return results;

        }
    }
}
