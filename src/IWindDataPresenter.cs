using Wind.Data;

namespace WindRemoter
{
    /// <summary>
    /// What shows wind data: averages go in column by column, and a bulk load is wrapped in
    /// BeginLoadingData and EndLoadingData.
    /// </summary>
    public interface IWindDataPresenter
    {
        void SetAverageDataType(PresenterType presenterType);
        void BeginLoadingData();
        void AddDataToPlot(PointWindData[] datas);
        void AddDataToPlot(WindData wdData);
        void EndLoadingData();
    }

    public enum PresenterType
    {
        Realtime,
        History
    }
}
