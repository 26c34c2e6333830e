using DataAquisition.Common.Utilities;
using System;
using System.ComponentModel;
using Managers;
using System.Collections.Generic;
namespace DataAquisition.DataDownloaders
{
    /// <summary>
    /// This class provides a set of APIs for aquiring meta data, including sectors, industries, stocks and indices.
    /// The meta data aquision is atomic, first the sectors, industries and stocks, followed by indices.
    /// </summary>
    public class MetaDataAquisitionService : DataAquisitionServiceBase
    {
        /// <summary>
        /// Constructor that initializes the parameters within the class.
        /// </summary>
        /// <param name="dataDownloader">Instance of data downloader.</param>
        /// <param name="dataPersister">Instance of data persister.</param>
        /// <param name="numberOfThreads">Number of threads to be used for data aquisition.</param>
        public MetaDataAquisitionService(DataDownloader dataDownloader, DataPersistenceLayer dataPersister, int numberOfThreads)
            : base(dataDownloader, dataPersister, numberOfThreads)
        {
        }
        
        /// <summary>
        /// Constructor that initializes the parameters within the class.
        /// </summary>
        /// <param name="dataDownloader">Instance of data downloader.</param>
        /// <param name="dataPersister">Instance of data persister.</param>
        public MetaDataAquisitionService(DataDownloader dataDownloader, DataPersistenceLayer dataPersister)
            : base(dataDownloader, dataPersister)
        {
        }

        /// <summary>
        /// Download all the meta data, including sectors, industries, stocks and indices.
        /// </summary>
        /// <returns>True, data download and persistence is successful; false, otherwise.</returns>
        public bool DownloadAndPersistMetaData()
        {

            try
            {
                IList<string[]> sectorIndustryCompanyMapping = dataDownloader.GetSectorMetadata();
                IList<string[]> indexConstituteMapping = dataDownloader.GetIndexMetadata();

                dataPersister.PersistMetadata(sectorIndustryCompanyMapping, indexConstituteMapping);
                return true;
            }
            catch (Exception ex)
            {
                logger.WriteException("Download and persist all meta data failed.", ex);
                return false;
            }
        }

        delegate void MetaDataWorkerEventHandler(AsyncOperation asyncOp, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID);


        /// <summary>
        /// Downloads all the metadata ansynchronously.
        /// </summary>
        /// <param name="success"></param>
        /// <param name="failed"></param>
        /// <returns></returns>
        public virtual string AquireAllMetaDataAsync(Action<string> success, Action<Exception> failed, Action<string> cancelled)
        {
            string taskID = taskHelper.StartNewTask();
            AsyncOperation asyncOperation = AsyncOperationManager.CreateOperation(taskID);
            MetaDataWorkerEventHandler workerEventHandler = new MetaDataWorkerEventHandler(downloadAndSaveMetaData);
            workerEventHandler.BeginInvoke(asyncOperation, success, failed, cancelled, taskID, null, null);
            return taskID;
        }



        /// <summary>
        /// Downloads the meta data from data downloader and persists the downloaded data with the data persistence layer provided. This function is meant to be called asynchronously.
        /// </summary>
        /// <param name="asyncOp">Async operation instance of a running thread.</param>
        /// <param name="success">Success/Completed call back to be invoked once all persistence is completed.</param>
        /// <param name="failed">Failure call back to be invoked when any persistence fails.</param>
        /// <param name="cancelled">Cancellation call back indicating whether the data aquisition is cancelled or completed.</param>
        /// <param name="taskID">The task id for current data aquisition process.</param>
        private void downloadAndSaveMetaData(AsyncOperation asyncOp, Action<string> success, Action<Exception> failed, Action<string> cancelled, string taskID)
        {
            try
            {

                IList<string[]> sectorIndustryCompanyMapping = dataDownloader.GetSectorMetadata();
                IList<string[]> indexConstituteMapping = dataDownloader.GetIndexMetadata();

                dataPersister.PersistMetadata(sectorIndustryCompanyMapping, indexConstituteMapping);

                string message = "Download and persist all metadata completed.";
                if (taskHelper.IsTaskCanceled(taskID))
                {
                    message = "Download and persist all metadata cancelled.";
                    asyncOp.Post(delegate { cancelled(message); }, null);
                }
                else
                {
                    asyncOp.Post(delegate { success(message); }, null);
                }

                logger.WriteInfo(message);

            }
            catch (Exception ex)
            {
                asyncOp.Post(delegate { failed(ex); }, null);
            }
            finally
            {
                if (taskHelper.IsTaskActive(taskID))
                    taskHelper.EndTask(taskID);
            }

        }

    }
}
