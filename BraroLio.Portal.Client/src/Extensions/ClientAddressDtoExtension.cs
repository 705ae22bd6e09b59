/*
 * Copies an address DTO into the update DTO that ToAccountUpdateDto sends for a billing address.
 * Every property is copied under the same name, including Id and SingleLineAddress, with no value
 * changed or checked.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions
{
    public static class ClientAddressDtoExtension
    {
        public static AddressUpdateDto ToAddressUpdateDto(this AddressDataDto addressDto)
        {
            // The structured parts and SingleLineAddress are copied independently, and none of
            // them is derived from another.
            return new AddressUpdateDto
            {
                State = addressDto.State,
                PostCode = addressDto.PostCode,
                Id = addressDto.Id,
                LotNumber = addressDto.LotNumber,
                FlatOrUnitType = addressDto.FlatOrUnitType,
                FlatOrUnitNumber = addressDto.FlatOrUnitNumber,
                FloorOrLevelType = addressDto.FloorOrLevelType,
                FloorOrLevelNumber = addressDto.FloorOrLevelNumber,
                BuildingOrPropertyName = addressDto.BuildingOrPropertyName,
                LocationDescriptor = addressDto.LocationDescriptor,
                HouseNumber = addressDto.HouseNumber,
                HouseNumberSuffix = addressDto.HouseNumberSuffix,
                StreetName = addressDto.StreetName,
                StreetType = addressDto.StreetType,
                StreetSuffix = addressDto.StreetSuffix,
                SuburbOrPlaceOrLocality = addressDto.SuburbOrPlaceOrLocality,
                HouseNumberTo = addressDto.HouseNumberTo,
                HouseNumberToSuffix = addressDto.HouseNumberToSuffix,
                SingleLineAddress = addressDto.SingleLineAddress
            };
        }


    }
}
