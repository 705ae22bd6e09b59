/*
 * Exposes markets from the core repository in two layers. MarketService does collection-level
 * work: creating, paged listing, and an indexer by code. MarketInstanceService acts on one market,
 * which it loads by code in its constructor together with its products and calendar days.
 * DataAsync and UpdateAsync then work from that loaded entity. Each market owns a calendar named
 * and tagged "Market-{code}", which is created with the market and kept in step with the requested
 * dates on update. All writes go through the shared InternalContext's CoreRepo, with a save after
 * each step.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.CoreServices
{
    public class MarketInstanceService : IMarketInstance
    {
        private readonly InternalContext _internalContext;
        private readonly string _marketCode;
        /// <summary>
        /// Null when no market matched the code; the constructor does not throw, but DataAsync and
        /// UpdateAsync do.
        /// </summary>
        private readonly Model.Entities.ProgressivePurchasing.Market? _market;

        internal MarketInstanceService(string marketCode, InternalContext internalContext)
        {
            _internalContext = internalContext;
            _marketCode = marketCode;

            // Matching lowercases and trims both sides, so " abc " finds "ABC", and the first
            // match wins if several qualify. Products and calendar days are eager-loaded because
            // DataAsync reads them from this entity without another query.
            _market = _internalContext.CoreRepo.Markets.Items
                .Include(x => x.Products)
                .Include(x => x.Calendars)
                .ThenInclude(x => x.CalendarDays)
                .Where(i => i.MarketCode.ToLower().Trim() == _marketCode.ToLower().Trim())
                .FirstOrDefault();
        }

        /// <summary>
        /// Builds new Product and CalendarDay objects instead of handing out the loaded entities,
        /// and maps null support flags to false. No I/O happens here; the result is wrapped with
        /// Task.FromResult.
        /// </summary>
        public Task<MarketDataDto> DataAsync()
        {
            if (_market == null)
            {
                throw new Exception("Market not found");
            }

            MarketDataDto existingData = new MarketDataDto
            {
                MarketId = _market.MarketId,
                MarketCode = _market.MarketCode,
                MarketDescription = _market.MarketDescription,
                Products = _market.Products.Select(x => new Model.Entities.ProgressivePurchasing.Product
                {
                    ProductId = x.ProductId,
                    ProductName = x.ProductName,
                    AvailableFrom = x.AvailableFrom,
                    AvailableTo = x.AvailableTo
                }).ToList(),
                CalendarId = _market.CalendarId,
                Calendar = new Model.Entities.Calendar()
                {
                    CalendarId = _market.Calendars.CalendarId,
                    CalendarName = _market.Calendars.CalendarName,
                    CalendarDays = _market.Calendars.CalendarDays.Select(cd => new Model.Entities.CalendarDay()
                    {
                        CalendarDayId = cd.CalendarDayId,
                        CalendarDate = cd.CalendarDate,
                        Tag = cd.Tag
                    }).ToList()
                },
                IconUrl = _market.IconUrl,
                ExtendedDailyPriceSupport = _market.ExtendedDailyPriceSupport ?? false,
                MarketDepthSupport = _market.MarketDepthSupport ?? false,
                ConnectorType = _market.ConnectorType,
                TimeZoneRegion = _market.TimeZoneRegion
            };

            return Task.FromResult(existingData);
        }

        public Task DeleteAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Works in four saved stages: market fields, removed calendar days, added calendar days,
        /// then the calendar name if the code changed. Afterwards it re-reads the market by the
        /// incoming code to build the result.
        /// </summary>
        public async Task<MarketDataDto> UpdateAsync(MarketDataUpdateDto item)
        {
            var existingData = _market;

            if (existingData == null)
            {
                throw new Exception("Market not found");
            }

            existingData.MarketId = existingData.MarketId;
            // Text fields keep the stored value when they match the incoming one ignoring case and
            // outer spaces. For example, stored "ABC" with incoming " abc" stays "ABC", while
            // incoming "XYZ" replaces it.
            existingData.MarketCode = existingData.MarketCode.ToLower().Trim() == item.MarketCode.ToLower().Trim() ? existingData.MarketCode : item.MarketCode;
            existingData.MarketDescription = existingData.MarketDescription.ToLower().Trim() == item.MarketDescription.ToLower().Trim() ? existingData.MarketDescription : item.MarketDescription;
            existingData.CalendarId = existingData.CalendarId;
            // If both are null the value stays null. Otherwise the null-conditional compare sees
            // null and a string as different, so a stored "x" with an incoming null becomes null.
            existingData.IconUrl = existingData.IconUrl == null && item.IconUrl == null ? null : existingData.IconUrl?.ToLower().Trim() == item.IconUrl?.ToLower().Trim() ? existingData.IconUrl : item.IconUrl;
            // Takes the incoming nullable flag whenever it differs, including an incoming null.
            existingData.ExtendedDailyPriceSupport = existingData.ExtendedDailyPriceSupport == item.ExtendedDailyPriceSupport ? existingData.ExtendedDailyPriceSupport : item.ExtendedDailyPriceSupport;
            existingData.MarketDepthSupport = existingData.MarketDepthSupport == item.MarketDepthSupport ? existingData.MarketDepthSupport : item.MarketDepthSupport;
            existingData.ConnectorType = existingData.ConnectorType == null && item.ConnectorType == null ? null : existingData.ConnectorType?.ToLower().Trim() == item.ConnectorType?.ToLower().Trim() ? existingData.ConnectorType : item.ConnectorType;
            existingData.TimeZoneRegion = existingData.TimeZoneRegion.ToLower().Trim() == item.TimeZoneRegion.ToLower().Trim() ? existingData.TimeZoneRegion : item.TimeZoneRegion;

            _internalContext.CoreRepo.Markets.Update(existingData);
            await _internalContext.CoreRepo.SaveChangesAsync();
            // Loads the calendar's stored days after the market save; these rows drive both the
            // delete and add passes below.
            var days = _internalContext.CoreRepo.CalendarDays.Items.Where(calender => calender.CalendarId == existingData.CalendarId).ToList();
            // Stored dates absent from the request are removed. With stored {1,2,3} and requested
            // {2,3,4}, date 1 is deleted.
            var deletedDays = days.Select(x => x.CalendarDate).ToList().Except(item.CalendarDays);
            foreach (var deletedDay in days.Where(i => deletedDays.Any(j => j == i.CalendarDate)))
            {
                _internalContext.CoreRepo.CalendarDays.Delete(deletedDay);
            }
            // Deletions are saved before any additions are queued.
            _internalContext.CoreRepo.SaveChanges();

            // Requested dates not yet stored are added; in the example above that is 4. Except
            // drops duplicates, so a date requested twice yields one row, tagged with the incoming
            // code.
            foreach (var newDay in item.CalendarDays.Except(days.Select(x => x.CalendarDate).ToList()))
            {
                _internalContext.CoreRepo.CalendarDays.Add(new CalendarDay
                {
                    CalendarId = existingData.CalendarId,
                    CalendarDate = newDay,
                    Tag = $"Market-{item.MarketCode}"
                });
            }
            _internalContext.CoreRepo.SaveChanges();

            // Compares against the code this instance was created with, so the calendar is renamed
            // only on a real code change, ignoring case and outer spaces.
            if (_marketCode.ToLower().Trim() != item.MarketCode.ToLower().Trim())
            {
                var calendar = _internalContext.CoreRepo.Calendars.Items.Where(i => i.CalendarId == existingData.CalendarId).FirstOrDefault();
                if (calendar != null)
                {
                    calendar.CalendarName = $"Market-{item.MarketCode}";
                    _internalContext.CoreRepo.Calendars.Update(calendar);
                }
                _internalContext.CoreRepo.SaveChanges();
            }

            // Queries by the incoming code because the code may have just changed, and reloads so
            // the result shows the saved calendar days.
            var data = _internalContext.CoreRepo.Markets.Items
                .Include(x => x.Products)
                .Include(x => x.Calendars)
                .ThenInclude(x => x.CalendarDays)
                .Where(i => i.MarketCode.ToLower().Trim() == item.MarketCode.ToLower().Trim())
                .FirstOrDefault();


            if (data != null)
            {
                MarketDataDto upsertedData = new MarketDataDto
                {
                    MarketId = data.MarketId,
                    MarketCode = data.MarketCode,
                    MarketDescription = data.MarketDescription,
                    CalendarId = data.CalendarId,
                    IconUrl = data.IconUrl,
                    ExtendedDailyPriceSupport = data.ExtendedDailyPriceSupport ?? false,
                    MarketDepthSupport = data.MarketDepthSupport ?? false,
                    ConnectorType = data.ConnectorType,
                    TimeZoneRegion = data.TimeZoneRegion,
                    Products = data.Products.Select(x => new Model.Entities.ProgressivePurchasing.Product
                    {
                        ProductId = x.ProductId,
                        ProductName = x.ProductName,
                        AvailableFrom = x.AvailableFrom,
                        AvailableTo = x.AvailableTo
                    }).ToList(),
                    Calendar = new Model.Entities.Calendar()
                    {
                        CalendarId = data.Calendars.CalendarId,
                        CalendarName = data.Calendars.CalendarName,
                        CalendarDays = data.Calendars.CalendarDays.Select(cd => new Model.Entities.CalendarDay()
                        {
                            CalendarDayId = cd.CalendarDayId,
                            CalendarDate = cd.CalendarDate,
                            Tag = cd.Tag
                        }).ToList()
                    },
                };

                return upsertedData;
            }

            // Reached only if no market matches the incoming code; the caller gets an empty DTO
            // rather than an error.
            return new MarketDataDto();
        }
    }
    public class MarketService : IMarket
    {
        private readonly InternalContext _internalContext;

        /// <summary>
        /// Built once in the constructor but not run until ListAsync enumerates it, so each listing
        /// sees current data.
        /// </summary>
        private readonly IQueryable<Model.Entities.ProgressivePurchasing.Market> _marketList;

        internal MarketService(InternalContext internalContext)
        {
            _internalContext = internalContext;    

            _marketList = _internalContext.CoreRepo.Markets.Items
                .Include(x => x.Calendars)
                .ThenInclude(x => x.CalendarDays);
        }

        /// <summary>
        /// Each access creates a fresh instance and so runs a new lookup query against the
        /// repository.
        /// </summary>
        public IMarketInstance this[string name]
        {
            get
            {
                return new MarketInstanceService(name, _internalContext);
            }
        }

        public IMarketInstance this[int id]
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Order matters: the calendar is saved first so its generated CalendarId can be used by
        /// the days and the market. The market is then saved to obtain MarketId before products are
        /// attached to it.
        /// </summary>
        public async Task<MarketDataDto> CreateAsync(MarketDataCreateDto item)
        {
            Model.Entities.ProgressivePurchasing.Market marketCreate = new Model.Entities.ProgressivePurchasing.Market();

            var tagName = $"Market-{item.MarketCode}";

            // Every calendar created here gets OrgId 1, and its name matches the tag put on its
            // days.
            Model.Entities.Calendar calendar = new Model.Entities.Calendar { CalendarName = tagName, OrgId = 1 };
            _internalContext.CoreRepo.Calendars.Add(calendar);
            // Saving here makes the database-generated CalendarId available on the entity for the
            // rows that follow.
            _internalContext.CoreRepo.SaveChanges();

            var calendarId = calendar.CalendarId;

            // Unlike UpdateAsync, duplicate dates are not collapsed, so each requested date adds
            // its own row.
            foreach (var calenderDay in item.CalendarDays)
            {

                CalendarDay newCalenderDay = new CalendarDay { CalendarId = calendarId, CalendarDate = calenderDay, Tag = tagName };
                _internalContext.CoreRepo.CalendarDays.Add(newCalenderDay);

            }
            _internalContext.CoreRepo.SaveChanges();


            marketCreate.MarketCode = item.MarketCode;
            marketCreate.MarketDescription = item.MarketDescription;
            marketCreate.CalendarId = calendarId;
            marketCreate.IconUrl = item.IconUrl;
            marketCreate.ExtendedDailyPriceSupport = item.ExtendedDailyPriceSupport;
            marketCreate.MarketDepthSupport = item.MarketDepthSupport;
            marketCreate.ConnectorType = item.ConnectorType;
            marketCreate.TimeZoneRegion = item.TimeZoneRegion;

            _internalContext.CoreRepo.Markets.Add(marketCreate);
            _internalContext.CoreRepo.SaveChanges();

            var marketId = marketCreate.MarketId;

            foreach (var code in item.ProductCodes)
            {
                // Takes the first product whose code matches case-insensitively and moves it to
                // this market whatever its current MarketId. Codes with no match are skipped
                // silently.
                var product = await _internalContext.CoreRepo.Products.Items.Where(i => i.ProductCode.ToLower() == code.ToLower()).FirstOrDefaultAsync();
                if (product != null)
                {
                    product.MarketId = marketId;
                    _internalContext.CoreRepo.Products.Update(product);

                }
            }

            _internalContext.CoreRepo.SaveChanges();

            // Returns the data by reloading through the indexer, which matches by code. If another
            // market shares the code ignoring case, the first match is what comes back.
            return await this[marketCreate.MarketCode].DataAsync();
        }

        public MetaData Info()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null request becomes a default MarketDataQueryDto. Only paging is applied; no filter
        /// or sort is added to the query. Products are passed through as loaded entities, while
        /// calendar days are copied into new objects.
        /// </summary>
        public async Task<QueryResult<MarketDataItemDto>> ListAsync(MarketDataQueryDto? queryRequest)
        {
            if (queryRequest == null)
            {
                queryRequest = new MarketDataQueryDto();
            }
            var queriable = _marketList.Select(x => new MarketDataItemDto
            {
                CalendarId = x.CalendarId,
                ExtendedDailyPriceSupport = x.ExtendedDailyPriceSupport ?? false,
                IconUrl = x.IconUrl,
                MarketCode = x.MarketCode,
                MarketDepthSupport = x.MarketDepthSupport ?? false,
                MarketDescription = x.MarketDescription,
                MarketId = x.MarketId,
                Products = x.Products,
                Calendar = new Model.Entities.Calendar()
                {
                    CalendarId = x.Calendars.CalendarId,
                    CalendarName = x.Calendars.CalendarName,
                    CalendarDays = x.Calendars.CalendarDays.Select(cd => new Model.Entities.CalendarDay()
                    {
                        CalendarDayId = cd.CalendarDayId,
                        CalendarDate = cd.CalendarDate,
                        Tag = cd.Tag
                    }).ToList()
                },
            });

            QueryResult<MarketDataItemDto> result = new(queryRequest);
            // Skip and Take come from the QueryResult built on the request and are applied in the
            // query before ToListAsync runs it.
            result.Items = await queriable.Skip(result.Skip()).Take(result.Take()).ToListAsync();
            return result;
        }

        public async Task<QueryResult<MarketDataItemDto>> ListAsync()
        {
            // Same as passing null: a default query with default paging.
            return await ListAsync(null);
        }

        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(MarketDataQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(MarketDataQueryDto query, string? format) => throw new NotImplementedException();
    }
}
