/*
 * Checks conversion between market XML messages and data records. A standing-data discovery
 * response is parsed into master, role, data stream, meter and register records, each tied to the
 * response's NMI. A meter data request is built with the NMI split from its checksum. A message of
 * neither recognised shape leaves the result empty.
 */
using BraroLio.MarketIntegration;

namespace BraroLio.Tests.MarketIntegration;

public class XmlHelperTests
{
    /// <summary>
    /// One NMI with two role assignments, one data stream and two meters, only the second of which
    /// carries a register. RETAILER1 appears both as the addressee and as the FRMP party, and the
    /// result's participant is checked against it.
    /// </summary>
    private const string DiscoveryResponse = """
        <ase:aseXML xmlns:ase="urn:aseXML:r38" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
          <Header><From>MSATS</From><To>RETAILER1</To></Header>
          <Transactions>
            <Transaction>
              <NMIStandingDataResponse>
                <NMIStandingData>
                  <NMI checksum="5">6001234567</NMI>
                  <MasterData>
                    <JurisdictionCode>VIC</JurisdictionCode>
                    <Status>A</Status>
                    <Address><StructuredAddress><Street><StreetName>MAIN</StreetName></Street></StructuredAddress><PostCode>3053</PostCode></Address>
                  </MasterData>
                  <RoleAssignments>
                    <RoleAssignment><Party>LNSP1</Party><Role>LNSP</Role></RoleAssignment>
                    <RoleAssignment><Party>RETAILER1</Party><Role>FRMP</Role></RoleAssignment>
                  </RoleAssignments>
                  <DataStreams><DataStream><Suffix>E1</Suffix><DataStreamType>I</DataStreamType></DataStream></DataStreams>
                  <MeterRegister>
                    <Meter><SerialNumber>M1</SerialNumber><Status>C</Status></Meter>
                    <Meter><SerialNumber>M2</SerialNumber>
                      <RegisterConfiguration><Register><RegisterID>001</RegisterID></Register></RegisterConfiguration>
                    </Meter>
                  </MeterRegister>
                </NMIStandingData>
              </NMIStandingDataResponse>
            </Transaction>
          </Transactions>
        </ase:aseXML>
        """;

    [Fact]
    public void A_standing_data_discovery_response_is_read_into_its_records()
    {
        var data = new XmlHelper().ConvertFromXml(DiscoveryResponse);

        // The flag marks a result as read from a discovery response; in the last test a message
        // without one leaves it false.
        Assert.True(data.FromDIscovery);
        Assert.Equal("RETAILER1", data.Participant);
        Assert.Equal("6001234567", data.Nmi);
        var master = Assert.Single(data.StandingDataMasters);
        Assert.Equal("6001234567", master.Nmi);
        Assert.Equal("VIC", master.JurisdictionCode);
        Assert.Equal("3053", master.PostCode);
        Assert.Equal(new[] { "LNSP", "FRMP" }, data.StandingDataRoles.Select(r => r.Role));
        // Role assignments carry no NMI of their own in the XML, so each takes the NMI of the
        // enclosing standing data.
        Assert.All(data.StandingDataRoles, r => Assert.Equal("6001234567", r.Nmi));
        Assert.Equal("E1", Assert.Single(data.StandingDataDataStreams).Suffix);
        // A meter that carries registers is read as a meter too.
        Assert.Equal(new[] { "M1", "M2" }, data.StandingDataMeters.Select(m => m.SerialNumber));
        // The register record names the meter it sits under, M2, rather than the first meter in
        // the list.
        var register = Assert.Single(data.StandingDataMeterRegisters);
        Assert.Equal("M2", register.SerialNumber);
        Assert.Equal("6001234567", register.Nmi);
    }

    [Fact]
    public void A_meter_data_request_carries_the_nmi_its_checksum_and_plain_dates()
    {
        // The NMI argument has eleven characters. The first ten, 6001234567, become the element
        // text and the last one, 5, becomes the checksum attribute. Begin and end dates are
        // written year-month-day with no time part.
        var xml = XmlHelper.GetElectricityProvideMeterRequestDataXml("MDP", "60012345675", new DateTime(2024, 7, 1), new DateTime(2024, 7, 31));

        Assert.Contains("<NMI checksum=\"5\">6001234567</NMI>", xml);
        Assert.Contains("<BeginDate>2024-07-01</BeginDate>", xml);
        Assert.Contains("<EndDate>2024-07-31</EndDate>", xml);
    }

    [Fact]
    public void A_message_of_neither_shape_leaves_the_result_empty()
    {
        // The transaction holds only an unrecognised element, so nothing is read. Nmi may come
        // back null, which is why it is coalesced before Assert.Empty.
        var data = new XmlHelper().ConvertFromXml("<aseXML><Transactions><Transaction><Other/></Transaction></Transactions></aseXML>");
        Assert.Empty(data.Nmi ?? "");
        Assert.False(data.FromDIscovery);
    }
}
