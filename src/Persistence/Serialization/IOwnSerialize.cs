namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// The IOwnSerialize interface.
    /// </summary>
    public interface IOwnSerialize
    {
        /// <summary>
        /// BinSer and BinDeser are meant as a pair, so the bytes written by BinSer are what
        /// BinDeser reads.
        /// </summary>
        void BinDeser(byte[] data);
        byte[] BinSer();
    }
}
