/*
 * Obsolete empty update DTO, paired with a FluentValidation validator whose constructor adds no
 * rules, so validation reports no errors.
 */
using System;
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Taldaza.SharedModel.Interfaces
{
    [Obsolete]
    public class OrgUpdateDto
    {


        #region Constructors

        public OrgUpdateDto()
        {
        }



        #endregion Constructors
    }

    [Obsolete]
    public class OrgUpdateDtoValidator : AbstractValidator<OrgUpdateDto>
    {
        #region Constructors

        public OrgUpdateDtoValidator()
        {
        }

        #endregion Constructors
    }
}
