/*
 * Averages a sequence of wind profiles level by level into one profile. Add accumulates each
 * level's horizontal wind as east and north components, along with vertical wind and SNR, skipping
 * NaN speeds. Generate turns the sums into mean speed and direction. ClearToCaculating zeroes the
 * sums between averaging windows but keeps the arrays.
 */
using System;
using Wind.Data;
using LidarWare.Tools;
using LidarWare.Tools.IO;

namespace WindRemoter
{
    public class WindDataAvgGennerator
    {
        /// <summary>
        /// Counts the valid samples per level. A level with zero here has no valid sample and comes
        /// out as NaN.
        /// </summary>
        private int[] _avgTimes;
        private double[] _fxData;
        private double[] _fyData;
        private float[] _height;
        private float[] _windDirection;
        private float[] _windSpeed;
        private float[] _verticalWind;
        private float[] _windSNR;

        /// <summary>
        /// Counts Add calls since the last clear. Generate returns null while it is zero.
        /// </summary>
        private int _count = 0;

        /// <summary>
        /// Zeroes the sums but keeps the array length fixed by the first Add ever made.
        /// </summary>
        public void ClearToCaculating()
        {
            _count = 0;
            if (_avgTimes != null)
                Helper.ZeroMe(_avgTimes);
            if (_fxData != null)
            Helper.ZeroMe(_fxData);
            if (_fyData != null)
            Helper.ZeroMe(_fyData);
            if (_height != null)
            Helper.ZeroMe(_height);
            if (_windDirection != null)
            Helper.ZeroMe(_windDirection);
            if (_windSpeed != null)
            Helper.ZeroMe(_windSpeed);
            if (_verticalWind != null)
            Helper.ZeroMe(_verticalWind);
            if (_windSNR != null)
            Helper.ZeroMe(_windSNR);
        }

        public void Add(WindData wd)
        {
            Add(wd.Datas);
        }

        public void Add(WindDataBin wdBin)
        {
            Add(WindDataHelper.ToWindRawDataArray(wdBin.Data));
        }

        public void Add(WindRawData[] datas)
        {
            // The first profile fixes the number of levels for the object's lifetime. Later
            // profiles that are longer are cut to that length, and shorter ones update only their
            // own levels.
            if (_height == null)
            {
                _height = new float[datas.Length];
                _avgTimes = new int[datas.Length];
                _fxData = new double[datas.Length];
                _fyData = new double[datas.Length];
                _windDirection = new float[datas.Length];
                _windSpeed = new float[datas.Length];
                _verticalWind = new float[datas.Length];
                _windSNR = new float[datas.Length];
            }

            int range = 0;
            if (_height.Length > datas.Length)
            {
                range = datas.Length;
            }
            else
            {
                range = _height.Length;
            }

            for (int i = 0; i < range; i++)
            {
                // Height takes the latest profile's range even when the speed is NaN.
                _height[i] = datas[i].Range;
                if (!float.IsNaN(datas[i].WindSpeed))
                {
                    _avgTimes[i] += 1;
                    // Direction is summed as a vector, not as an angle. For example, 10 m/s at
                    // 350° and 10 m/s at 10° give x = 0 and y ≈ 19.70, which averages to 0°
                    // instead of 180°.
                    _fxData[i] += datas[i].WindSpeed * Math.Sin(datas[i].WindDirection * Math.PI / 180d);
                    _fyData[i] += datas[i].WindSpeed * Math.Cos(datas[i].WindDirection * Math.PI / 180d);
                    _verticalWind[i] += datas[i].VerticalAirFlow;
                    _windSNR[i] += datas[i].WindSNR;
                }
            }
            _count++;
        }

        public PointWindData[] Generate(DateTime dt)
        {
            PointWindData[] ret = null;
            if (_count != 0)
            {
                int range = _height.Length;
                ret = new PointWindData[range];
                float dir;
                float spd;
                double xData;
                double yData;
                for (int i = 0; i < range; i++)
                {
                    if (_avgTimes[i] != 0)
                    {
                        // Continuing the example with two samples: x = 0 and y ≈ 9.85, so Atan2
                        // gives 0° and the speed is 9.85 m/s.
                        xData = _fxData[i] / _avgTimes[i];
                        yData = _fyData[i] / _avgTimes[i];
                        dir = (float)(Math.Atan2(xData, yData) * 180d / Math.PI);
                        // Atan2 returns -180 to 180 degrees, so negative angles are shifted into 0
                        // to 360.
                        if (dir < 0)
                            dir += 360f;
                        spd = (float)Math.Sqrt(Math.Pow(xData, 2) + Math.Pow(yData, 2));
                        // Divides the stored sums in place. Call Generate once per window and then
                        // ClearToCaculating before adding the next window.
                        _verticalWind[i] /= _avgTimes[i];
                        _windSNR[i] /= _avgTimes[i];
                    }
                    else
                    {
                        dir = float.NaN;
                        spd = float.NaN;
                        _verticalWind[i] = float.NaN;
                        _windSNR[i] = float.NaN;
                    }

                    ret[i] = new PointWindData()
                    {
                        Height = _height[i],
                        WindDirection = dir,
                        WindSpeed = spd,
                        AcquiredAt = dt,
                        VerticalWindSpeed = _verticalWind[i],
                        WindSNR = _windSNR[i],
                    };
                } 
            }
            return ret;
        }
    }
}
