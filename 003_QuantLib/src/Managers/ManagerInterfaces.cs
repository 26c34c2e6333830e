using System;
using System.Collections.Generic;
using QuantFramework.Common;

namespace Managers
{
    public interface IDownloadStatusDataAccessObject
    {
        DownloadStatus Get(string symbol);
        void Update(DownloadStatus status);
        void Persist();
    }

    /// <summary>
    /// class that exposes operations that we need to the timeseries such as retrieving data
    /// and retrieving meta data about the timeseries store
    /// </summary>
    public interface ITimeSeriesManager
    {
        TimeSeries<Bar> GetTimeSeries(DateTime start, DateTime end, TimeSeriesFrequency frequency, string symbol);
        TimeInterval GetTimeInterval(string symbol);
        List<Index> GetIndices();
        List<Symbol> GetSymbolsForIndex(string indexSymbol);
        List<Sector> GetSectors();
        List<Industry> GetIndustriesForSector(string sectorName);
        List<Symbol> GetSymbolsForIndustry(string industryName);
        string GetPathForSymbol(string symbol);
        List<Symbol> GetSymbolsFromDelimitedString(string delimitedString);
        void GetSectorIndustryForSymbol(string symbol, out Sector sector, out Industry industry);
        string[] GetSymbolNamessForIndex(string indexSymbol);
    }
    
}
