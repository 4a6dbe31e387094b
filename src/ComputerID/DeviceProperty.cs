/*
 * Pairs a WMI property name with its raw value; its string form is what ComputerIDReader joins
 * into device IDs.
 */
using System.Management;

namespace QUADATO.Harness.Common.ComputerID
{
    /// <summary>
    /// Represents a device property.
    /// </summary>
    public class DeviceProperty
    {
        #region Fields

        /// <summary>
        /// Property value
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Property name.
        /// </summary>
        public string Name { get; private set; }

        #endregion

        #region Constructors

        public DeviceProperty(string name, object value)
        {
            this.Value = value;
            this.Name = name;
        }

        #endregion

        #region Public methods

        public override string ToString()
        {
            // A null value becomes an empty string, which version 0 IDs keep as an empty field and
            // later versions drop.
            return this.Value != null ? this.Value.ToString() : string.Empty;
        }

        #endregion
    }
}
