/*
 * Two operations: create an exception record and generate notifications.
 */
using BraroLio.Exceptions.Models.Dto;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface ITaldazaExceptions
{
    Task GenerateExceptionNotifications();
    Task<ExceptionDataDto> CreateAsync(ExceptionCreateDto item);
}
