/*
 * Maps each FileRequestType to a provider instance and initialises every provider with the same
 * MasterService. GetProvider then looks one up by type. The combined Nem1213 and TestNem1213
 * providers wrap the same Nem12/Nem13 and TestNem12/TestNem13 instances that are registered on
 * their own, so they share those objects.
 */
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Service.FileCreationServices.Providers;

namespace BraroLio.Portal.Service.FileCreationServices
{
    internal class FileRequestProviderManager
    {
        private readonly IFileRequestServiceDependencies _fileRequestServiceDependencies;
        public IFileRequestServiceDependencies Dependencies => _fileRequestServiceDependencies;
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each request type can be registered only
        /// once.
        /// </summary>
        private readonly Dictionary<FileRequestType, FileRequestProvider> _providers = new();
        public FileRequestProviderManager(MasterService parent, IFileRequestServiceDependencies fileRequestServiceDependencies)
        {
            _fileRequestServiceDependencies = fileRequestServiceDependencies;

            var nem12Provider = new Nem12Provider();
            var nem13Provider = new Nem13Provider();
            var testNem12Provider = new TestNem12Provider();
            var testNem13Provider = new TestNem13Provider();
            var accountFinanceProvider = new AccountFinanceProvider();
            var DetailUsageMeterDataProvider = new DetailUsageMeterDataProvider();

            _providers.Add(FileRequestType.Nem12, nem12Provider);
            _providers.Add(FileRequestType.Nem13, nem13Provider);
            _providers.Add(FileRequestType.TestNem12, testNem12Provider);
            _providers.Add(FileRequestType.TestNem13, testNem13Provider);
            _providers.Add(FileRequestType.AccountFinance, accountFinanceProvider);
            _providers.Add(FileRequestType.DetailUsageMeterData, DetailUsageMeterDataProvider);

            // This loop covers only the six providers added so far. The two combined providers are
            // added after it, so each gets its own Init call below.
            foreach (var provider in _providers.Values)
            {
                provider.Init(parent);
            }

            // The component instances passed here have already been initialised by the loop above.
            var nem1213Provider = new Nem1213Provider(nem12Provider, nem13Provider);
            nem1213Provider.Init(parent);
            _providers.Add(FileRequestType.Nem1213, nem1213Provider);

            var testNem1213Provider = new TestNem1213Provider(testNem12Provider, testNem13Provider);
            testNem1213Provider.Init(parent);
            _providers.Add(FileRequestType.TestNem1213, testNem1213Provider);
        }

        public FileRequestProvider GetProvider(FileRequestType requestType)
        {
            // A type with no registered provider throws rather than returning null, so callers
            // never receive a null provider.
            return _providers.GetValueOrDefault(requestType) ?? throw new ArgumentOutOfRangeException($"No provider found for request type {requestType}");
        }
    }
}
