/*
 * Returns a download-status data access object for the status file path held by
 * FolderStructureMapper, creating and persisting a new status file first when none exists,
 * otherwise building one from the existing file path.
 */
using System.Data.SqlClient;
using DataAquisition.Common.Utilities;
using DataAquisition.Common;
using Managers;
using System.IO;
using QuantFramework.Common;

namespace DataAquisition.DataDownloaders
{
   public class DownloadStatusDaoFactory
    {
       public static IDownloadStatusDataAccessObject GetDownloadStatusDao()
       {
           IDownloadStatusDataAccessObject downloadStatusDao = null;
           if (!File.Exists(FolderStructureMapper.Instance.DownloadStatusFolderFileName))
           {
               DownloadStatusData downloadStatus = new DownloadStatusData();
               // The file name is set before Persist so the new file lands at the mapped path, and
               // later calls take the else branch.
               downloadStatus.StatusFileName = FolderStructureMapper.Instance.DownloadStatusFolderFileName;
               downloadStatus.Persist();
               downloadStatusDao = downloadStatus;
           }
           else
           {
               downloadStatusDao = new DownloadStatusData(FolderStructureMapper.Instance.DownloadStatusFolderFileName);
           }
           return downloadStatusDao;
       }
    }
}
