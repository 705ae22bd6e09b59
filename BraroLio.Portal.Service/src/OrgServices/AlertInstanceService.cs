/*
 * Reads a single alert, whose id is fixed at construction, from the internal context. DataAsync
 * filters the alert items by that id without change tracking and projects them into an
 * AlertDataDto, turning the type and delivery-method ids into strings and taking the purchase
 * group's name. Delete and update calls throw NotSupportedException.
 */
using Dapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices
{
    public class AlertInstanceService : IAlertInstance
    {
        private int _id;
        private InternalContext _context;
        public AlertInstanceService(int alertId, InternalContext internalContext)
        {
            _id = alertId;
            _context = internalContext;
        }
        /// <summary>
        /// SingleOrDefaultAsync yields null when no alert has the id and throws
        /// InvalidOperationException if more than one does.
        /// </summary>
        public async Task<AlertDataDto> DataAsync()
        {
            AlertDataDto result = await _context.CoreRepo.Alerts.Items.AsNoTracking()
                .Where(x => x.Id == _id).Select(x => new AlertDataDto()
                {
                    AlertId = x.Id,
                    CreatedDate = x.CreatedUtc,
                    AlertType = x.AlertTypeId.ToString(),
                    DeliveryMethod = x.DeliveryMethodTypeId.ToString(),
                    PpGroup = x.PurchaseGroup.PurchaseGroupName
                }).SingleOrDefaultAsync();
            // A null result means no alert has this id; callers get AlsalioNotFoundException rather
            // than a null DTO.
            if (result == null) throw new AlsalioNotFoundException($"Not found alert id: {_id}");
            return result;
        }

        public Task DeleteAsync()
        {
            // Callers must not rely on deleting or updating alerts through this class.
            throw new NotSupportedException();
        }

        public Task<AlertDataDto> UpdateAsync(AlertUpdateDto item)
        {
            throw new NotSupportedException();
        }
    }
 }
