/*
 * Pairs a customer id with one of that customer's account items.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service;

public record struct AccountRecord(int CustomerId, AccountItemDto Account);
