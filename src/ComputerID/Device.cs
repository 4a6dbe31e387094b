/*
 * Reads hardware descriptions through WMI. Each DeviceType maps to a WMI class and to a list of
 * property names chosen by hash version. GetDevicesWithProperties enumerates every instance of
 * that class and builds a Device holding one DeviceProperty per listed name, in list order, with a
 * null value wherever a read failed. The hash version is used directly as the row index into each
 * property table, so only versions 0 and 1 work and any other version throws
 * IndexOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace QUADATO.Harness.Common.ComputerID
{
    /// <summary>
    /// Represents a hardware device, that is queried though WMI.
    /// </summary>
    public class Device
    {
        #region Constants

        private const string WMI_PROCESSOR = "Win32_Processor";
        private const string WMI_BIOS = "Win32_BIOS";
        private const string WMI_DISKDRIVE = "Win32_DiskDrive";
        private const string WMI_BASEBOARD = "Win32_BaseBoard";
        private const string WMI_VIDEOCONTROLLER = "Win32_VideoController";
        private const string WMI_NETWORKADAPTER = "Win32_NetworkAdapter";
        private const string WMI_PHYSICALMEMORY = "Win32_PhysicalMemory";

        /// <summary>
        /// This is the row index into the property tables and the number written after "#" in new
        /// hashes, so raising it needs a new row in every table.
        /// </summary>
        public const int HASH_VERSION = 1;

        #endregion

        #region Nested types

        /// <summary>
        /// The fingerprint has one hash part per member of this type. Adding, removing or
        /// reordering members changes the part count or order, which stored hashes and the weight
        /// table in ComputerIDReader depend on.
        /// </summary>
        public enum DeviceType
        {
            Processor,
            BIOS,
            DiskDrive,
            BaseBoard,
            VideoController,
            NetworkAdapter,
            PhysicalMemory
        }

        #endregion

        #region Variables

        /// <summary>
        /// Row 0 lists the properties read for version 0 and row 1 those for version 1. Values are
        /// joined in list order, so reordering a row changes every hash issued under that version.
        /// </summary>
        private static string[][] WMI_PROCESSOR_PROPERTIES = new string[][] 
            { 
                new string[] { "UniqueId", "ProcessorId", "Name", "Manufacturer", "MaxClockSpeed" } ,
                new string[] { "UniqueId", "ProcessorId", "Name", "Manufacturer", "MaxClockSpeed" } 
            };

        private static string[][] WMI_BIOS_PROPERTIES = new string[][]
            { 
                new string[] { "Manufacturer", "SMBIOSBIOSVersion", "IdentificationCode", "SerialNumber", "ReleaseDate", "Version" } ,
                new string[] { "Manufacturer", "SMBIOSBIOSVersion", "IdentificationCode", "SerialNumber" } 
            };

        private static string[][] WMI_DISKDRIVE_PROPERTIES = new string[][] 
            { 
                new string[] { "Model", "Manufacturer", "Signature", "TotalHeads" } ,
                new string[] { "Model", "Manufacturer", "TotalHeads" } 
            };

        private static string[][] WMI_BASEBOARD_PROPERTIES = new string[][] 
            { 
                new string[] { "Model", "Manufacturer", "Name", "SerialNumber" } ,
                new string[] { "Model", "Manufacturer", "Name", "SerialNumber" } 
            };

        private static string[][] WMI_VIDEOCONTROLLER_PROPERTIES = new string[][] 
            { 
                new string[] { "DriverVersion", "Name" } ,
                new string[] { "VideoProcessor", "DeviceID", "AdapterRAM" } 
            };

        /// <summary>
        /// Version 1 reads no network adapter properties, so that part contributes no values and
        /// does not vary with the adapters installed.
        /// </summary>
        private static string[][] WMI_NETWORKADAPTER_PROPERTIES = new string[][] 
            { 
                new string[] { "MACAddress" } ,
                new string[] { } 
            };

        private static string[][] WMI_PHYSICALMEMORY_PROPERTIES = new string[][] 
            { 
                new string[] { "Model", "Capacity", "Speed", "MemoryType" } ,
                new string[] { "Model", "Capacity", "Speed", "MemoryType" } 
            };

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with an empty list so Properties is never null, even when no property table
        /// exists for the type.
        /// </summary>
        private Device(DeviceType type)
        {
            this.Type = type;
            this.Properties = new List<DeviceProperty>();
        }

        #endregion

        #region Product methods

        /// <summary>
        /// Uses the current version; the internal overload lets ComputerIDReader rebuild device
        /// data for an older version.
        /// </summary>
        public static IEnumerable<Device> GetAllDevices(DeviceType type)
        {
            return Device.GetDevicesWithProperties(type, Device.HASH_VERSION);
        }

        internal static IEnumerable<Device> GetAllDevices(DeviceType type, int hashVersion)
        {
            return Device.GetDevicesWithProperties(type, hashVersion);
        }

        private static string GetDeviceClass(DeviceType type)
        {
            switch (type)
            {
                case DeviceType.BaseBoard:
                    return WMI_BASEBOARD;
                case DeviceType.BIOS:
                    return WMI_BIOS;
                case DeviceType.DiskDrive:
                    return WMI_DISKDRIVE;
                case DeviceType.NetworkAdapter:
                    return WMI_NETWORKADAPTER;
                case DeviceType.Processor:
                    return WMI_PROCESSOR;
                case DeviceType.VideoController:
                    return WMI_VIDEOCONTROLLER;
                case DeviceType.PhysicalMemory:
                    return WMI_PHYSICALMEMORY;
                // An unmapped type yields an empty class name.
                default:
                    return string.Empty;
            }
        }

        private static string[] GetDeviceProperties(DeviceType deviceType, int hashVersion)
        {
            // hashVersion is used as-is: 0 selects the first row, 1 the second, and any other
            // value throws IndexOutOfRangeException.
            int dataArrayIndex = hashVersion;
            switch (deviceType)
            {
                case DeviceType.BaseBoard:
                    return Device.WMI_BASEBOARD_PROPERTIES[dataArrayIndex];
                case DeviceType.BIOS:
                    return Device.WMI_BIOS_PROPERTIES[dataArrayIndex];
                case DeviceType.DiskDrive:
                    return Device.WMI_DISKDRIVE_PROPERTIES[dataArrayIndex];
                case DeviceType.NetworkAdapter:
                    return Device.WMI_NETWORKADAPTER_PROPERTIES[dataArrayIndex];
                case DeviceType.Processor:
                    return Device.WMI_PROCESSOR_PROPERTIES[dataArrayIndex];
                case DeviceType.VideoController:
                    return Device.WMI_VIDEOCONTROLLER_PROPERTIES[dataArrayIndex];
                case DeviceType.PhysicalMemory:
                    return Device.WMI_PHYSICALMEMORY_PROPERTIES[dataArrayIndex];
                // Returning null here makes GetDevicesWithProperties keep the constructor's empty
                // property list.
                default:
                    return null;
            }
        }

        private static List<Device> GetDevicesWithProperties(DeviceType deviceType, int hashVersion)
        {
            string deviceClass = Device.GetDeviceClass(deviceType);
            string[] properties = Device.GetDeviceProperties(deviceType, hashVersion);
            List<Device> result = new List<Device>();

            ManagementClass managementCl = new ManagementClass(deviceClass);
            // Every instance counts, in WMI enumeration order; for example, two disk drives both
            // feed the DiskDrive ID.
            foreach (ManagementObject item in managementCl.GetInstances())
            {
                Device device = new Device(deviceType);
                if (properties != null)
                {
                    List<DeviceProperty> deviceProperties = new List<DeviceProperty>();
                    foreach (string property in properties)
                    {
                        if (!string.IsNullOrEmpty(property))
                        {
                            object value = null;
                            // Reading a property can throw, for example when the class lacks it.
                            // Any exception is swallowed and the value stays null, which later
                            // renders as an empty field.
                            try
                            {
                                value = item[property];
                            }
                            catch
                            {
                            }

                            // Properties with null values are still added, so each device keeps a
                            // fixed field count in version 0 IDs.
                            DeviceProperty deviceProperty = new DeviceProperty(property, value);
                            deviceProperties.Add(deviceProperty);
                        }
                    }

                    device.Properties = deviceProperties;
                }

                result.Add(device);
            }

            return result;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets specific device type. To evaluate according WMI class name.
        /// </summary>
        public DeviceType Type { get; private set; }

        /// <summary>
        /// Gets all specific device type properties.
        /// </summary>
        public IEnumerable<DeviceProperty> Properties { get; private set; }

        #endregion
    }
}
