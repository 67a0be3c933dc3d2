/*
 * Converts an array of raw readings into point wind data, one result per element, in the same
 * order.
 */
using System;
using Wind.Data;

namespace WindRemoter {
    public static class PointWindDataHelper {

        public static PointWindData[] ToPointWindData(this WindRawData[] rawDatas) {
            PointWindData[] pwds = new PointWindData[rawDatas.Length];
            for(int i = 0; i < rawDatas.Length; i++) {
                // Range becomes Height and VerticalAirFlow becomes VerticalWindSpeed; AcquiredAt
                // is not set, so it keeps the default DateTime value.
                pwds[i] = new PointWindData {
                    Height = rawDatas[i].Range,
                    VerticalWindSpeed = rawDatas[i].VerticalAirFlow,
                    WindDirection = rawDatas[i].WindDirection,
                    WindSpeed = rawDatas[i].WindSpeed,
                    WindSNR = rawDatas[i].WindSNR,
                };
            }
            return pwds;
        }
    }
}
