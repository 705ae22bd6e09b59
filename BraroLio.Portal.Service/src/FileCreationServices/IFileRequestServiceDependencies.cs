/*
 * Bundles what a file-request service needs: request database, job system, storage, meter data,
 * Azure storage options and the data service register, so they are injected as one object.
 */
using BraroLio.Portal.Service.DataServices;
using BraroLio.Portal.Model.Configurations;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ExternalData;

namespace BraroLio.Portal.Service.FileCreationServices;

public interface IFileRequestServiceDependencies
{
    IRequestDbProvider Database { get; }
    IRequestJobProvider JobSystem { get; }
    IStorageProvider Storage { get; }
    IMeterDataProvider MeterData { get; }
    AzureStorageProviderOptions AzureStorageProviderOptions { get; }
    
    DataServiceRegister DataServiceRegister { get; }
}
