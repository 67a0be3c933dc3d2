// Stand-in for the Wind.Data library: the lidar's data types, with only the members WindRemoter uses.
using System;

namespace Wind.Data
{
    public enum CoreConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Offline,
        Online
    }

    /// <summary>
    /// The wind measured at one height.
    /// </summary>
    public class WindRawData
    {
        public float Range { get; set; }
        public float WindSpeed { get; set; }
        public float WindDirection { get; set; }
        public float VerticalAirFlow { get; set; }
        public float WindSNR { get; set; }
    }

    /// <summary>
    /// One wind profile, unpacked.
    /// </summary>
    public class WindData
    {
        public DateTime AcquiredTime { get; set; }
        public WindRawData[] Datas { get; set; }
    }

    /// <summary>
    /// One wind profile as the device sends it: five floats a height, in WindRawData's order.
    /// </summary>
    public class WindDataBin
    {
        public DateTime AcquiredTime { get; set; }
        public float[] Data { get; set; }
    }

    public static class WindDataHelper
    {
        /// <summary>
        /// Number of floats that one height takes in <see cref="WindDataBin.Data"/>.
        /// </summary>
        private const int FieldsPerHeight = 5;

        public static WindRawData[] ToWindRawDataArray(float[] data)
        {
            var ret = new WindRawData[data.Length / FieldsPerHeight];
            for (int i = 0; i < ret.Length; i++)
            {
                int j = i * FieldsPerHeight;
                ret[i] = new WindRawData
                {
                    Range = data[j],
                    WindSpeed = data[j + 1],
                    WindDirection = data[j + 2],
                    VerticalAirFlow = data[j + 3],
                    WindSNR = data[j + 4],
                };
            }
            return ret;
        }
    }
}
