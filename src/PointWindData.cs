/*
 * Holds one wind reading at one height (time, horizontal speed and direction, vertical speed and
 * signal-to-noise ratio) as settable properties. It also exposes two read-only values that are
 * recomputed from the vertical speed on each access.
 */
using System;

namespace WindRemoter {
    /// <summary>
    /// 定点风数据
    /// </summary>
    public class PointWindData {
        /// <summary>
        /// 获取时间
        /// </summary>
        public DateTime AcquiredAt {
            get;
            set;
        }

        /// <summary>
        /// 测风点高度
        /// </summary>
        public float Height {
            get;
            set;
        }

        /// <summary>
        /// 风速
        /// </summary>
        public float WindSpeed {
            get;
            set;
        }

        /// <summary>
        /// 风向
        /// </summary>
        public float WindDirection {
            get;
            set;
        }

        /// <summary>
        /// 垂直风速
        /// </summary>
        public float VerticalWindSpeed {
            get;
            set;
        }

        /// <summary>
        /// 信噪比
        /// </summary>
        public float WindSNR {
            get;
            set;
        }

        #region 数据计算附加
        /// <summary>
        /// Vertical speed with its sign dropped; for example, -1.5 gives 1.5.
        /// </summary>
        public float AbsoluteVerticalWindSpeed {
            get { return Math.Abs(VerticalWindSpeed); }
        }

        /// <summary>
        /// Gives 0 when the vertical speed is positive and 180 otherwise, so a speed of exactly 0
        /// also yields 180.
        /// </summary>
        public double VerticalWindDirection {
            get { return VerticalWindSpeed > 0 ? 0 : 180; }
        }
        #endregion

    }
}
