/*
 * Drives the profile endpoints against the PortalApp server as a new member of the demo org, using
 * the Member, Mail and Link helpers from OrgAdministrationTests. The first test writes a purchase
 * group and an active product period straight through the repository, because an alert needs both.
 * It then renames the user, uploads an avatar, and creates and lists an alert. The second test
 * changes the e-mail and mobile, follows the verification link taken from the message for the new
 * address, and checks the mobile code.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using Microsoft.EntityFrameworkCore;
using static BraroLio.Tests.Server.OrgAdministrationTests;

namespace BraroLio.Tests.Server;

/// <summary>
/// The profile (/org/{org}/Profile) as the client asks it of the real server: details, avatar,
/// alerts and the verification of a changed e-mail address.
/// </summary>
public class ProfileTests(PortalApp app) : IClassFixture<PortalApp>
{
    private const string Org = "demo";

    [Fact]
    public async Task ProfileNameChangesAvatarIsUploadedAndAnAlertIsAddedAndListed()
    {
        // A unique address gives each test its own member, so tests sharing the database don't see
        // each other's profile or alerts.
        var me = (await Member(app, $"p{Guid.NewGuid():N}@example.com")).Api.Org[Org];
        // The purchase group and product period an alert is on.
        var (groupId, periodId) = await app.Db(async repo =>
        {
            // The Active status row may already exist from another test on the same database, so
            // it is added only when absent.
            if (!await repo.Set<PPStatus>().AnyAsync(x => x.StatusId == PPStatusEnum.Active))
                repo.Add(new PPStatus { StatusId = PPStatusEnum.Active, StatusDescription = "Active" });
            var org = await repo.Orgs.Items.SingleAsync(x => x.OrgCode == Org);
            // The group gets a new customer of its own; the alert list later shows the group's
            // name, Acme purchasing.
            var group = new PurchaseGroup { OrgId = org.OrgId, PurchaseGroupName = "Acme purchasing", Customer = new Customer { OrgId = org.OrgId, CustomerCode = "C1", CustomerName = "Acme" } };
            var period = new ProductPeriod
            {
                PeriodCode = "CAL27", Status = PPStatusEnum.Active, Product = new Product
                {
                    ProductCode = "BASE", ProductStatus = PPStatusEnum.Active, Market = new Market { MarketCode = "NEM", Calendars = new Calendar { OrgId = org.OrgId } },
                },
            };
            repo.Add(group);
            repo.Add(period);
            // Saving fills in the generated ids that the alert below refers to.
            await repo.SaveChangesAsync();
            return (group.PurchaseGroupId, period.ProductPeriodId);
        });

        // The update sends only the given name.
        var renamed = await me.Me.UpdateAsync(new UserUpdateDto { GivenName = "Beatrix" });
        var avatar = await me.Me.CreateAvatar(Convert.ToBase64String([1, 2, 3]));
        // A price alert above 95, sent by e-mail, on the group and period created above.
        await me.Alert.CreateAsync(new AlertCreateDto
        {
            PurchaseGroupId = groupId, ProductPeriodId = periodId, AlertTypeId = AlertTypeEnum.Price,
            AlertConditionTypeId = AlertConditionTypeEnum.Above, DeliveryMethodTypeId = DeliveryMethodTypeEnum.Email, AlertValue = 95,
        });
        var alerts = await me.Alert.ListAsync(new AlertQueryDto());

        // The name joins the new given name with the family name the member already had, New.
        Assert.Equal("Beatrix New", renamed.Name);
        // The avatar call returns a URL that a client without a token can fetch, and it gives back
        // the same three bytes.
        Assert.Equal([1, 2, 3], await app.Portal.CreateClient().GetByteArrayAsync(avatar));
        // Alerts come back grouped: one item holding one alert.
        var alert = Assert.Single(Assert.Single(alerts.Items).Alerts);
        Assert.Equal(("Price", "Email", "Acme purchasing"), (alert.AlertType, alert.DeliveryMethod, alert.PpGroup));
        // The creation stamp only has to fall within the last hour.
        Assert.True(alert.CreatedDate > DateTime.UtcNow.AddHours(-1));
    }

    [Fact]
    public async Task ChangedEmailIsVerifiedByTheLinkMailedToItAndTheMobileCodeIsTexted()
    {
        var (member, _, _) = await Member(app, $"q{Guid.NewGuid():N}@example.com");
        var newEmail = $"r{Guid.NewGuid():N}@example.com";

        var changed = await member.Me.UpdateMeAsync(new LoginUpdateDto { Email = newEmail, Mobile = "+61 400 000 001" });
        // The verification link is taken from the message kept for the new address.
        var link = Link(Mail(app, "core", newEmail));
        // Fetching the link needs no sign-in and answers the text true.
        var verified = await app.Portal.CreateClient().GetStringAsync(link);
        var after = await member.Me.MyDataAsync();

        // Changing the e-mail clears its verified flag until the link is followed.
        Assert.False(changed.EmailVerified);
        Assert.Equal("true", verified);
        Assert.True(after.EmailVerified);
        // The mobile code is looked for in the message for the number with its spaces removed.
        Assert.Contains(after.MobileVerificationCode, Mail(app, "core", "+61400000001"));
        // An unknown code is refused with false rather than an exception.
        Assert.False(await member.Core.Login.VerifyEmailLink("not-a-code"));
    }
}
