/*
 * Turns XML text into objects. The generic method deserializes any type with XmlSerializer. The
 * non-generic ConvertFromXml loads an XmlDocument and detects one of two response shapes: a
 * standing data discovery response, or a report whose ReportName is Master. For the report shape,
 * each list is built from ReplicationBlock rows picked by table name; for the discovery shape,
 * from fixed element paths, with the NMI read from an ancestor and the active flag and validity
 * dates overwritten. Both shapes share the Process*Row mappers, which read child values through
 * GetValue* helpers that return null for missing or unparseable text, and two static methods build
 * request XML through XmlTemplates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using BraroLio.MarketIntegration.Domain;
using BraroLio.MarketIntegration.Interfaces;
using BraroLio.MarketIntegration.Templates;

namespace BraroLio.MarketIntegration
{
    /// <summary>
    /// Has no fields. Only ConvertFromXml, its generic overload and StringToXml are instance
    /// members; every other method is static.
    /// </summary>
    public class XmlHelper : IXmlProcess
    {
        /// <summary>
        ///     Parses XML
        /// </summary>
        /// <typeparam name="T">Defined the return type</typeparam>
        /// <param name="xml">XML to be parsed</param>
        /// <returns>Returns Object of type <see cref="T"/></returns>
        public T ConvertFromXml<T>(string xml)
        {
            // Any exception is swallowed, whether from null input (Regex.Replace rejects it),
            // malformed XML or a document that does not fit T. The caller then gets default: null
            // for reference types or, for example, 0 for int.
            try
            {
                // The inner pass deletes each xmlns:xsi declaration and the outer pass deletes
                // each xsi:type attribute. Each is matched with its leading space and a lazily
                // matched quoted value, so ` xsi:type="X"` disappears whole and XmlSerializer
                // reads each element as the type declared on T instead of looking up the named
                // type.
                using var reader = XmlReader.Create(new StringReader(Regex.Replace(Regex.Replace(xml, " xmlns:xsi=\".*?\"", ""), " xsi:type=\".*?\"", "")));
                var mySerializer = new XmlSerializer(typeof(T));
                return (T)mySerializer.Deserialize(reader);
            }
            catch (Exception)
            {
                return default;
            }
        }
		/// <summary>
		///     Parses XML
		/// </summary>
		/// <param name="xmlString">XML to be parsed</param>
		/// <returns>Returns Object of type <see cref="MarketStandingData"/></returns>
		public MarketStandingData ConvertFromXml(string xmlString)
		{
			// StringToXml sits outside any try block, so unlike the generic overload, malformed
			// XML throws an XmlException out of this method.
			var xml = StringToXml(xmlString);

			var result = new MarketStandingData();
			// The discovery check runs first, so a document matching both paths is read only as
			// discovery. The XPath names carry no prefix and therefore match only elements in no
			// namespace.
			if (xml.SelectSingleNode("//Transaction/NMIStandingDataResponse") is not null)
			{
				ProcessDiscoTransaction(xml, result);
			}
			else if (xml.SelectSingleNode("//Transaction/ReportResponse/ReportParameters/ReportName[text()=\"Master\"]") is not null)
			{
				// Reached only when the report's ReportName text is exactly Master; any other
				// report name falls through.
				ProcessC4Transaction(xml, result);
			}
			
            // When neither shape matches, the caller gets a fresh MarketStandingData carrying only
            // the defaults its own type sets, with no lists filled.
            return result;
		}

		/// <summary>
		/// Fills the result from a standing data discovery response
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="result"></param>
		private static void ProcessDiscoTransaction(XmlDocument doc, MarketStandingData result)
		{
			// The five list readers each query the same document independently, so their order
			// does not affect the result.
			result.StandingDataMasters = DiscoGetStandingDataMasters(doc);
            result.StandingDataRoles = DiscoGetStandingDataRoles(doc);
            result.StandingDataDataStreams = DiscoGetStandingDataDataStreams(doc);
            result.StandingDataMeters = DiscoGetStandingDataMeters(doc);
            result.StandingDataMeterRegisters = DiscoGetStandingDataRegisters(doc);
            result.SourceType = SourceType.Market;
			// Discovery data has no period of its own here, so it is marked valid from today's
			// local date with an open end of 9999-12-31. This matches the dates the Disco* readers
			// stamp on each row.
			result.FromDate = DateOnly.FromDateTime(DateTime.Today);
            result.ToDate = new DateOnly(9999, 12, 31);
            result.FromDIscovery = true;
            // The //Header/To path searches the whole document and takes the first match. A
            // missing value becomes an empty string rather than null, as does a missing NMI on the
            // next line.
            result.Participant = GetValueString(doc.DocumentElement, "//Header/To") ?? string.Empty;
            result.Nmi = GetValueString(doc.DocumentElement, "//NMIStandingDataResponse/NMIStandingData/NMI") ?? string.Empty;
		}

        /// <summary>
        /// Builds request XML by splitting the NMI into its first ten characters and a checksum
        /// character.
        /// </summary>
        public static string GetElectricityProvideMeterRequestDataXml(string role, string nmi, DateTime fromDate, DateTime toDate)
        {
            // Substring(0, 10) throws ArgumentOutOfRangeException for an NMI shorter than ten
            // characters. For "12345678901", the template receives "1234567890" and '1'.
            return XmlTemplates.ElectricityProvideMeterRequestData(nmi.Substring(0, 10), GetNmiChecksum(nmi), fromDate, toDate, role);
        }

        /// <summary>
        /// Passes the NMI through whole, unlike the meter request, which splits off the eleventh
        /// character.
        /// </summary>
        public static string GetMdmtLevel3SettlementReconciliationReportParameter(string nmi, int settlementCase)
        {
            return XmlTemplates.GetMdmtLevel3SettlementReconciliationReportParameter(nmi, settlementCase);
        }

        /// <summary>
        /// Only an eleven-character NMI has its last character used. Any other length, including
        /// exactly ten, yields '0'. For example, "1234567890" gives '0' and "12345678905" gives
        /// '5'.
        /// </summary>
        private static char GetNmiChecksum(string nmi)
        {
            if (nmi.Length != 11)
            {
                return '0';
            }
            return nmi[10];
		}

		/// <summary>
		/// Fills the result from a master report response
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="result"></param>
		private static void ProcessC4Transaction(XmlDocument doc, MarketStandingData result)
		{
			// Uses the ReplicationBlock readers, which map every Row of the named table rather
			// than a single fixed element.
			result.StandingDataMasters = GetStandingDataMasters(doc);
			result.StandingDataRoles = GetStandingDataRoles(doc);
			result.StandingDataDataStreams = GetStandingDataDataStreams(doc);
			result.StandingDataMeters = GetStandingDataMeters(doc);
			result.StandingDataMeterRegisters = GetStandingDataRegisters(doc);
			result.SourceType = SourceType.Market;
			// A missing or unparseable FromDate or ToDate parameter falls back to the current
			// local date. GetValueDate already strips the time of day, so only the calendar day is
			// kept.
			result.FromDate = DateOnly.FromDateTime(GetValueDate(doc.DocumentElement, "//ReportResponse/ReportParameters/FromDate") ?? DateTime.Now);
			result.ToDate = DateOnly.FromDateTime(GetValueDate(doc.DocumentElement, "//ReportResponse/ReportParameters/ToDate") ?? DateTime.Now);
			// Participant and NMI come from the report parameters, not the rows. They fall back to
			// empty strings when absent.
			result.Participant = GetValueString(doc.DocumentElement, "//ReportResponse/ReportParameters/Participant") ?? string.Empty;
			result.Nmi = GetValueString(doc.DocumentElement, "//ReportResponse/ReportParameters/NMI") ?? string.Empty;
		}

        /// <summary>
        ///     converts string in XML files
        /// </summary>
        public XmlDocument StringToXml(string xml)
        {
            var xmlDoc = new XmlDocument();
            // LoadXml throws XmlException on malformed text, and this method does not catch it.
            xmlDoc.LoadXml(xml);
            var ns = new XmlNamespaceManager(xmlDoc.NameTable);
            ns.AddNamespace("ase", "urn:aseXML:rxx");            
            return xmlDoc;
        }

        /// <summary>
        ///     Fetches standing data master data - AEMO MSATS Library
        /// </summary>
        /// <param name="doc"></param>
        /// <returns>Standing Data Master List</returns>
        private static List<StandingDataMaster> GetStandingDataMasters(XmlDocument doc)
        {
            var results = new List<StandingDataMaster>();
            // Takes each Row under a ReplicationBlock whose tableName attribute is
            // ElectricityNMIMaster, in document order with no de-duplication, so repeated rows for
            // one NMI become repeated entries.
            var rowNodes = doc.SelectNodes("//ReplicationBlock[@tableName='ElectricityNMIMaster']/Row");

            // On a null node list, the method returns an empty list instead of failing.
            if (rowNodes != null)
            {
				// Each Row is cast to XmlElement, which holds because the XPath selects only
				// elements.
				results.AddRange(
					(from XmlNode xmlRow in rowNodes
					 select ProcessMasterRow((XmlElement)xmlRow)));
			}
			return results;
        }

        private static List<StandingDataMaster> DiscoGetStandingDataMasters(XmlDocument doc)
        {
            var results = new List<StandingDataMaster>();
            // Reads only the first MasterData element, so the returned list holds zero or one
            // item.
            var row = doc.SelectSingleNode("//Transaction/NMIStandingDataResponse/NMIStandingData/MasterData");
            if (row is not null)
            {
                var item = ProcessMasterRow((XmlElement)row);
                // The NMI sits on NMIStandingData, the parent of MasterData. It is read there and
                // replaces whatever ProcessMasterRow found inside MasterData.
                item.Nmi = GetValueString((XmlElement)row.ParentNode, "NMI") ?? string.Empty;
                // These assignments overwrite the RowStatus and date values the mapper read. Every
                // discovery record is active, created now, and valid from today until 9999-12-31.
                item.Active = true;
                item.CreationDate = DateTime.Now;
                item.MaintenanceDate = new DateTime(9999, 12, 31);
                item.FromDate = DateTime.Today;
                item.ToDate = new DateTime(9999, 12, 31);

                results.Add(item);
            }

            return results;
        }

        /// <summary>
        ///     Fetches standing data roles data - AEMO MSATS Library
        /// </summary>
        /// <param name="doc"></param>
        /// <returns>Standing Data Roles List</returns>
        private static List<StandingDataRoles> GetStandingDataRoles(XmlDocument doc)
        {
            var results = new List<StandingDataRoles>();
            // Same pattern as the master reader, but for the ElectricityNMIRoles table.
            var rowNodes = doc.SelectNodes("//ReplicationBlock[@tableName='ElectricityNMIRoles']/Row");

            if (rowNodes is null)
            {
                return results;
            }
            results.AddRange(
                (from XmlNode xmlRow in rowNodes
                       select ProcessRolesRow((XmlElement)xmlRow)));

            return results;
        }

        private static List<StandingDataRoles> DiscoGetStandingDataRoles(XmlDocument doc)
        {
            var results = new List<StandingDataRoles>();
            // Unlike the master reader, this takes every RoleAssignment. An NMI with none yields
            // an empty list.
            var rowNodes = doc.SelectNodes("//NMIStandingData/RoleAssignments/RoleAssignment");

            if (rowNodes is null)
            {
                return results;
            }

            foreach (XmlNode row in rowNodes)
            {
                var item = ProcessRolesRow((XmlElement)row);
                // Walks from RoleAssignment through RoleAssignments to NMIStandingData to find the
                // NMI. If the nesting differs, the walk reads the wrong element, or the cast
                // throws when it reaches the document node.
                item.Nmi = GetValueString((XmlElement)row.ParentNode.ParentNode, "NMI") ?? string.Empty;
                item.Active = true;
                item.CreationDate = DateTime.Now;
                item.MaintenanceDate = new DateTime(9999, 12, 31);
                item.FromDate = DateTime.Today;
                item.ToDate = new DateTime(9999, 12, 31);

                results.Add(item);
            }

            return results;
        }

        /// <summary>
        ///     Fetches standing data data stream data - AEMO MSATS Library
        /// </summary>
        /// <param name="doc"></param>
        /// <returns>Standing Data DataStreams List</returns>
        private static List<StandingDataDataStreams> GetStandingDataDataStreams(XmlDocument doc)
        {
            var results = new List<StandingDataDataStreams>();
            // Same pattern as the master reader, but for the ElectricityNMIDataStreams table.
            var rowNodes = doc.SelectNodes("//ReplicationBlock[@tableName='ElectricityNMIDataStreams']/Row");

            if (rowNodes is null)
            {
                return results;
            }
            results.AddRange(
                (from XmlNode xmlRow in rowNodes
                       select ProcessDataStreamsRow((XmlElement)xmlRow)));

            return results;
        }

        private static List<StandingDataDataStreams> DiscoGetStandingDataDataStreams(XmlDocument doc)
        {
            var results = new List<StandingDataDataStreams>();
            var rowNodes = doc.SelectNodes($"//NMIStandingData/DataStreams/DataStream");

            if (rowNodes is null)
            {
                return results;
            }

            foreach (XmlNode row in rowNodes)
            {
                var item = ProcessDataStreamsRow((XmlElement)row);
                // The NMI is two levels up, from DataStream through DataStreams to
                // NMIStandingData. The dates below are overwritten as for the other discovery
                // rows.
                item.Nmi = GetValueString((XmlElement)row.ParentNode.ParentNode, "NMI") ?? string.Empty;
                item.Active = true;
                item.CreationDate = DateTime.Now;
                item.MaintenanceDate = new DateTime(9999, 12, 31);
                item.FromDate = DateTime.Today;
                item.ToDate = new DateTime(9999, 12, 31);

                results.Add(item);
            }

            return results;
        }

        /// <summary>
        ///     Fetches standing data meters data - AEMO MSATS Library
        /// </summary>
        /// <param name="doc"></param>
        /// <returns>Standing Data Meters List</returns>
        private static List<StandingDataMeters> GetStandingDataMeters(XmlDocument doc)
        {
            var results = new List<StandingDataMeters>();
            // Same pattern as the master reader, but for the ElectricityNMIMeters table.
            var rowNodes = doc.SelectNodes("//ReplicationBlock[@tableName='ElectricityNMIMeters']/Row");

            if (rowNodes is null)
            {
                return results;
            }
            results.AddRange(
                (from XmlNode xmlRow in rowNodes
                       select ProcessMetersRow((XmlElement)xmlRow)));

            return results;
        }

        private static List<StandingDataMeters> DiscoGetStandingDataMeters(XmlDocument doc)
        {
            var results = new List<StandingDataMeters>();
            // Selects every Meter element, with or without a RegisterConfiguration child. A
            // meter's registers are read separately by DiscoGetStandingDataRegisters.
            var rowNodes = doc.SelectNodes("//NMIStandingData/MeterRegister/Meter");

            if (rowNodes is null)
            {
                return results;
            }

            foreach (XmlNode row in rowNodes)
            {
                var item = ProcessMetersRow((XmlElement)row);
                // The NMI is two levels up, from Meter through MeterRegister to NMIStandingData.
                item.Nmi = GetValueString((XmlElement)row.ParentNode.ParentNode, "NMI") ?? string.Empty;
                item.Active = true;
                item.CreationDate = DateTime.Now;
                item.MaintenanceDate = new DateTime(9999, 12, 31);
                item.FromDate = DateTime.Today;
                item.ToDate = new DateTime(9999, 12, 31);

                results.Add(item);
            }

            return results;
        }

        /// <summary>
        ///     Fetches standing data registers data - AEMO MSATS Library
        /// </summary>
        /// <param name="doc"></param>
        /// <returns>Standing Data registers List</returns>
        private static List<StandingDataMeterRegisters> GetStandingDataRegisters(XmlDocument doc)
        {
            var results = new List<StandingDataMeterRegisters>();
            // Same pattern as the master reader, but for the ElectricityNMIRegisterConfiguration
            // table.
            var rowNodes = doc.SelectNodes("//ReplicationBlock[@tableName='ElectricityNMIRegisterConfiguration']/Row");

            if (rowNodes is null)
            {
                return results;
            }
            results.AddRange(
                (from XmlNode xmlRow in rowNodes
                       select ProcessRegistersRow((XmlElement)xmlRow)));

            return results;
		}

		private static List<StandingDataMeterRegisters> DiscoGetStandingDataRegisters(XmlDocument doc)
		{
			var results = new List<StandingDataMeterRegisters>();
			// Each Register of each Meter is taken, so a meter with three registers contributes
			// three items. Registers are tied to their meter only through the serial number set
			// below.
			var rowNodes = doc.SelectNodes("//NMIStandingData/MeterRegister/Meter/RegisterConfiguration/Register");

			if (rowNodes is null)
			{
				return results;
			}

			foreach (XmlNode row in rowNodes)
			{
				var item = ProcessRegistersRow((XmlElement)row);
				// Four steps up, Register to RegisterConfiguration to Meter to MeterRegister to
				// NMIStandingData, reach the element holding the NMI.
				item.Nmi = GetValueString((XmlElement)row.ParentNode.ParentNode.ParentNode.ParentNode, "NMI") ?? string.Empty;
				// The serial number comes from the enclosing Meter, two levels up. It replaces any
				// SerialNumber the register mapper read.
				item.SerialNumber = GetValueString((XmlElement)row.ParentNode.ParentNode, "SerialNumber") ?? string.Empty;
				item.Active = true;
				item.CreationDate = DateTime.Now;
				item.MaintenanceDate = new DateTime(9999, 12, 31);
				item.FromDate = DateTime.Today;
				item.ToDate = new DateTime(9999, 12, 31);

				results.Add(item);
			}

			return results;
		}

		/// <summary>
		/// Serves both a report Row and a discovery MasterData element, because every path is
		/// relative to the element passed in. Indexed paths such as AddressLine[2] or Street[2]
		/// pick the second matching sibling, so a one-line address leaves AddressLine2 and
		/// AddressLine3 null.
		/// </summary>
		private static StandingDataMaster ProcessMasterRow(XmlElement row)
        {
            // Missing optional fields stay null; only Nmi and Status fall back to an empty string.
            // Without dates in the row, CreationDate and MaintenanceDate become now, FromDate
            // becomes 1999-12-31 and ToDate becomes 9999-12-31. Active is true only for a
            // RowStatus of exactly "A", so a missing or lower-case value counts as inactive.
            return new StandingDataMaster
            {
                Nmi = GetValueString(row, "NMI")?? string.Empty,
                JurisdictionCode = GetValueString(row, "JurisdictionCode"),
                NmiClassificationCode = GetValueString(row, "NMIClassificationCode"),
                TransmissionNodeIdentifier = GetValueString(row, "TransmissionNodeIdentifier"),
                DistributionLossFactorCode = GetValueString(row, "DistributionLossFactorCode"),
                ParentEmbeddedNetworkIdentifier = GetValueString(row, "ParentEmbeddedNetworkIdentifier"),
                ChildEmbeddedNetworkIdentifier = GetValueString(row, "ChildEmbeddedNetworkIdentifier"),
                
                AddressLine = GetValueString(row, "Address/UnstructuredAddress/AddressLine[1]"),
                AddressLine2 = GetValueString(row, "Address/UnstructuredAddress/AddressLine[2]"),
                AddressLine3 = GetValueString(row, "Address/UnstructuredAddress/AddressLine[3]"),
                FlatOrUnitType = GetValueString(row, "Address/StructuredAddress/FlatOrUnit/FlatOrUnitType"),
                FlatOrUnitNumber = GetValueString(row, "Address/StructuredAddress/FlatOrUnit/FlatOrUnitNumber"),
                FloorOrLevelType = GetValueString(row, "Address/StructuredAddress/FloorOrLevel/FloorOrLevelType"),
                FloorOrLevelNumber = GetValueString(row, "Address/StructuredAddress/FloorOrLevel/FloorOrLevelNumber"),
                BuildingOrPropertyName = GetValueString(row, "Address/StructuredAddress/BuildingOrPropertyName[1]"),
                BuildingOrPropertyName2 = GetValueString(row, "Address/StructuredAddress/BuildingOrPropertyName[2]"),
                LocationDescriptor = GetValueString(row, "Address/StructuredAddress/LocationDescriptor"),
                HouseNumber = GetValueInt(row, "Address/StructuredAddress/House[1]/HouseNumber"),
                HouseNumberSuffix = GetValueString(row, "Address/StructuredAddress/House[1]/HouseNumberSuffix"),
                HouseNumber2 = GetValueInt(row, "Address/StructuredAddress/House[2]/HouseNumber"),
                HouseNumberSuffix2 = GetValueString(row, "Address/StructuredAddress/House[2]/HouseNumberSuffix"),
                LotNumber = GetValueString(row, "Address/StructuredAddress/Lot/LotNumber"),
                StreetName = GetValueString(row, "Address/StructuredAddress/Street[1]/StreetName"),
                StreetType = GetValueString(row, "Address/StructuredAddress/Street[1]/StreetType"),
                StreetSuffix = GetValueString(row, "Address/StructuredAddress/Street[1]/StreetSuffix"),
                StreetName2 = GetValueString(row, "Address/StructuredAddress/Street[2]/StreetName"),
                StreetType2 = GetValueString(row, "Address/StructuredAddress/Street[2]/StreetType"),
                StreetSuffix2 = GetValueString(row, "Address/StructuredAddress/Street[2]/StreetSuffix"),
                SuburbOrPlaceOrLocality = GetValueString(row, "Address/SuburbOrPlaceOrLocality"),
                StateOrTerritory = GetValueString(row, "Address/StateOrTerritory"),
                PostCode = GetValueString(row, "Address/PostCode"),
                DeliveryPointIdentifier = GetValueInt(row, "Address/DeliveryPointIdentifier"),

                Aggregate = GetValueString(row, "Aggregate"),
                Status = GetValueString(row, "Status") ?? string.Empty,
                DistanceFromSubstation = GetValueDecimal(row, "DistanceFromSubstation"),
                VoltageType = GetValueString(row, "VoltageType"),
                PoleNumber = GetValueString(row, "PoleNumber"),
                AccessDetails = GetValueString(row, "AccessDetails"),
                FeederClass = GetValueString(row, "FeederClass"),
                CustomerClassificationCode = GetValueString(row, "CustomerClassificationCode"),
                CustomerThresholdCode = GetValueString(row, "CustomerThresholdCode"),
                SequenceNumber = GetValueInt(row, "SequenceNumber"),
                CreationDate = GetValueDateTime(row, "CreationDate") ?? DateTime.Now,
                MaintenanceDate = GetValueDateTime(row, "MaintenanceDate") ?? DateTime.Now,
                Active = GetValueString(row, "RowStatus") == "A",
                FromDate = GetValueDate(row, "FromDate") ?? new DateTime(1999, 12, 31),
                
                SharedIsolationPointFlag = GetValueString(row, "SharedIsolationPointFlag"),
                MeterMalfunctionExemptionNumber = GetValueString(row, "MeterMalfunctionExemptionNumber"),
                MeterMalfunctionExemptionExpiryDate = GetValueDate(row, "MeterMalfunctionExemptionExpiryDate"),
                ConnectionConfiguration = GetValueString(row, "ConnectionConfiguration"),
                GNAFPID = GetValueString(row, "Address/GNAFPID"),
                SectionNumber = GetValueString(row, "Address/StructuredAddress/Lot/SectionNumber"),
                DPNumber = GetValueString(row, "Address/StructuredAddress/Lot/DPNumber"),
                HouseNumberTo = GetValueInt(row, "Address/StructuredAddress/House[1]/HouseNumberTo"),
                HouseNumberToSuffix = GetValueString(row, "Address/StructuredAddress/House[1]/HouseNumberToSuffix"),
                HouseNumberTo2 = GetValueInt(row, "Address/StructuredAddress/House[2]/HouseNumberTo"),
                HouseNumberToSuffix2 = GetValueString(row, "Address/StructuredAddress/House[2]/HouseNumberToSuffix"),
                ToDate = GetValueDate(row, "ToDate") ?? new DateTime(9999, 12, 31)
            };
        }

        /// <summary>
        /// Nmi, Party and Role never come back null; they fall back to empty strings. The date and
        /// RowStatus defaults follow the same rules as the master mapper.
        /// </summary>
        private static StandingDataRoles ProcessRolesRow(XmlElement row)
        {
            return new StandingDataRoles
            {
                Nmi = GetValueString(row, "NMI") ?? string.Empty,
                Party = GetValueString(row, "Party") ?? string.Empty,
                Role = GetValueString(row, "Role") ?? string.Empty,
                SequenceNumber = GetValueInt(row, "SequenceNumber"),
                CreationDate = GetValueDateTime(row, "CreationDate") ?? DateTime.Now,
                MaintenanceDate = GetValueDateTime(row, "MaintenanceDate") ?? DateTime.Now,
                Active = GetValueString(row, "RowStatus") == "A",
                FromDate = GetValueDate(row, "FromDate") ?? new DateTime(1999, 12, 31),
                ToDate = GetValueDate(row, "ToDate") ?? new DateTime(9999, 12, 31)
            };
        }

        private static StandingDataDataStreams ProcessDataStreamsRow(XmlElement row)
        {
            // AveragedDailyLoad is parsed as an int, so text such as "12.5" gives null rather than
            // a rounded number. Suffix falls back to an empty string, but Status may stay null.
            return new StandingDataDataStreams
            {
                Nmi = GetValueString(row, "NMI") ?? string.Empty,
                Suffix = GetValueString(row, "Suffix") ?? string.Empty,
                ProfileName = GetValueString(row, "ProfileName"),
                AveragedDailyLoad = GetValueInt(row, "AveragedDailyLoad"),
                DataStreamType = GetValueString(row, "DataStreamType"),
                Status = GetValueString(row, "Status"),
                SequenceNumber = GetValueInt(row, "SequenceNumber"),
                CreationDate = GetValueDateTime(row, "CreationDate") ?? DateTime.Now,
                MaintenanceDate = GetValueDateTime(row, "MaintenanceDate") ?? DateTime.Now,
                Active = GetValueString(row, "RowStatus") == "A",
                FromDate = GetValueDate(row, "FromDate") ?? new DateTime(1999, 12, 31),
                ToDate = GetValueDate(row, "ToDate") ?? new DateTime(9999, 12, 31)
            };
        }

        /// <summary>
        /// Maps meter fields by element name with the same date and RowStatus defaults as the
        /// master mapper. TestResultAccuracy is parsed as a float, and the GPS latitude and
        /// longitude as decimals from the nested GPSCoordinates element.
        /// </summary>
        private static StandingDataMeters ProcessMetersRow(XmlElement row)
        {
            return new StandingDataMeters
			{
				Nmi = GetValueString(row, "NMI") ?? string.Empty,
				SerialNumber = GetValueString(row, "SerialNumber") ?? string.Empty,
				NextScheduledReadDate = GetValueDate(row, "NextScheduledReadDate"),
				Location = GetValueString(row, "Location"),
				Hazard = GetValueString(row, "Hazard"),
				InstallationTypeCode = GetValueString(row, "InstallationTypeCode"),
				Route = GetValueString(row, "Route"),
				Use = GetValueString(row, "Use"),
				Point = GetValueString(row, "Point"),
				Manufacturer = GetValueString(row, "Manufacturer"),
				Model = GetValueString(row, "Model"),
				TransformerLocation = GetValueString(row, "TransformerLocation"),
				TransformerType = GetValueString(row, "TransformerType"),
				TransformerRatio = GetValueString(row, "TransformerRatio"),
				Constant = GetValueString(row, "Constant"),
				LastTestDate = GetValueDate(row, "LastTestDate"),
				NextTestDate = GetValueDate(row, "NextTestDate"),
				TestResultAccuracy = GetValueFloat(row, "TestResultAccuracy"),
				TestResultNotes = GetValueString(row, "TestResultNotes"),
				TestPerformedBy = GetValueString(row, "TestPerformedBy"),
				MeasurementType = GetValueString(row, "MeasurementType"),
				ReadTypeCode = GetValueString(row, "ReadTypeCode"),
				RemotePhoneNumber = GetValueString(row, "RemotePhoneNumber"),
				CommunicationsEquipmentType = GetValueString(row, "CommunicationsEquipmentType"),
				CommunicationsProtocol = GetValueString(row, "CommunicationsProtocol"),
				DataConversion = GetValueString(row, "DataConversion"),
				DataValidations = GetValueString(row, "DataValidations"),
				Status = GetValueString(row, "Status"),
				Program = GetValueString(row, "Program"),
				AdditionalSiteInformation = GetValueString(row, "AdditionalSiteInformation"),
				EstimationInstructions = GetValueString(row, "EstimationInstructions"),
				AssetManagementPlan = GetValueString(row, "AssetManagementPlan"),
				CalibrationTables = GetValueString(row, "CalibrationTables"),
				UserAccessRights = GetValueString(row, "UserAccessRights"),
				Password = GetValueString(row, "Password"),
				TestCalibrationProgram = GetValueString(row, "TestCalibrationProgram"),
				KeyCode = GetValueString(row, "KeyCode"),
				CustomerFundedMeter = GetValueString(row, "CustomerFundedMeter"),
				SequenceNumber = GetValueInt(row, "SequenceNumber"),
				CreationDate = GetValueDateTime(row, "CreationDate") ?? DateTime.Now,
				MaintenanceDate = GetValueDateTime(row, "MaintenanceDate") ?? DateTime.Now,
				Active = GetValueString(row, "RowStatus") == "A",
				FromDate = GetValueDate(row, "FromDate") ?? new DateTime(1999, 12, 31),
				
				CurrentTransformerLocation = GetValueString(row, "CurrentTransformerLocation"),
				CurrentTransformerType = GetValueString(row, "CurrentTransformerType"),
				CurrentTransformerRatioAvailable = GetValueString(row, "CurrentTransformerRatioAvailable"),
				CurrentTransformerRatioConnected = GetValueString(row, "CurrentTransformerRatioConnected"),
				CurrentTransformerAccuracyClass = GetValueString(row, "CurrentTransformerAccuracyClass"),
				CurrentTransformerTest = GetValueString(row, "CurrentTransformerTest"),
				CurrentTransformerTestDate = GetValueDate(row, "CurrentTransformerTestDate"),
				GPSCoordinatesLat = GetValueDecimal(row, "GPSCoordinates/Latitude"),
				GPSCoordinatesLong = GetValueDecimal(row, "GPSCoordinates/Longitude"),
				VoltageTransformerLocation = GetValueString(row, "VoltageTransformerLocation"),
				VoltageTransformerType = GetValueString(row, "VoltageTransformerType"),
				VoltageTransformerTest = GetValueString(row, "VoltageTransformerTest"),
				VoltageTransformerAccuracyClass = GetValueString(row, "VoltageTransformerAccuracyClass"),
				VoltageTransformerRatio = GetValueString(row, "VoltageTransformerRatio"),
				VoltageTransformerTestDate = GetValueDate(row, "VoltageTransformerTestDate"),
				TestResult = GetValueString(row, "TestResult"),
				ToDate = GetValueDate(row, "ToDate") ?? new DateTime(9999, 12, 31)
            };
        }

        private static StandingDataMeterRegisters ProcessRegistersRow(XmlElement row)
        {
            // Reads the RegisterID element into RegisterId, falling back to an empty string, as it
            // does for Nmi and SerialNumber. Multiplier and DialFormat are decimals, while Demand1
            // and Demand2 are ints, so a fractional demand reads as null.
            return new StandingDataMeterRegisters
			{
				Nmi = GetValueString(row, "NMI") ?? string.Empty,
				SerialNumber = GetValueString(row, "SerialNumber") ?? string.Empty,
				RegisterId = GetValueString(row, "RegisterID") ?? string.Empty,
				NetworkTariffCode = GetValueString(row, "NetworkTariffCode"),
				NetworkAdditionalInformation = GetValueString(row, "NetworkAdditionalInformation"),
				UnitOfMeasure = GetValueString(row, "UnitOfMeasure"),
				TimeOfDay = GetValueString(row, "TimeOfDay"),
				Multiplier = GetValueDecimal(row, "Multiplier"),
				DialFormat = GetValueDecimal(row, "DialFormat"),
				Suffix = GetValueString(row, "Suffix"),
				ControlledLoad = GetValueString(row, "ControlledLoad"),
				ConsumptionType = GetValueString(row, "ConsumptionType"),
				Demand1 = GetValueInt(row, "Demand1"),
				Demand2 = GetValueInt(row, "Demand2"),
				Status = GetValueString(row, "Status"),
				SequenceNumber = GetValueInt(row, "SequenceNumber"),
				CreationDate = GetValueDateTime(row, "CreationDate") ?? DateTime.Now,
				MaintenanceDate = GetValueDateTime(row, "MaintenanceDate") ?? DateTime.Now,
				Active = GetValueString(row, "RowStatus") == "A",
				FromDate = GetValueDate(row, "FromDate") ?? new DateTime(1999, 12, 31),
				ToDate = GetValueDate(row, "ToDate") ?? new DateTime(9999, 12, 31)
            };
        }
		/// <summary>
		/// Evaluates the XPath relative to the given element and takes the first match. InnerText
		/// joins all descendant text, so an empty element gives "" while a missing one gives null.
		/// Every other GetValue* helper builds on this distinction.
		/// </summary>
		private static string GetValueString(XmlElement row, string xpath)
		{
			return row.SelectSingleNode(xpath)?.InnerText;
		}
		/// <summary>
		/// Uses int.TryParse with the current culture. Empty text, "12.5" and values beyond the int
		/// range such as "3000000000" all return null, just like a missing element.
		/// </summary>
		private static int? GetValueInt(XmlElement row, string xpath)
		{
			var value = GetValueString(row, xpath);
			if (value != null)
			{
				if (int.TryParse(value, out var result))
				{
					return result;
				}
				return null;
			}
            return null;
        }

        /// <summary>
        /// Parses with the current culture, so whether "1.5" is read correctly depends on that
        /// culture's decimal separator. Failures return null.
        /// </summary>
        private static float? GetValueFloat(XmlElement row, string xpath)
        {
			var value = GetValueString(row, xpath);
			if (value != null)
			{
				if (float.TryParse(value, out var result))
				{
					return result;
				}
				return null;
			}
			return null;
		}

        /// <summary>
        /// Same as the float reader but with decimal precision, and the same culture dependence.
        /// Unparseable text returns null.
        /// </summary>
        private static decimal? GetValueDecimal(XmlElement row, string xpath)
        {
			var value = GetValueString(row, xpath);
			if (value != null)
			{
				if (decimal.TryParse(value, out var result))
				{
					return result;
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// DateTimeOffset.TryParse uses the current culture. Text without an offset is taken to be
		/// in the local machine's offset. Unparseable text returns null.
		/// </summary>
		private static DateTimeOffset? GetValueDateTimeOffset(XmlElement row, string xpath)
		{
			var value = GetValueString(row, xpath);
			if (value != null)
			{
				if (DateTimeOffset.TryParse(value, out var result))
				{
					return result;
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Date keeps the calendar day as written in the value's own offset, with no conversion. A
		/// time of 23:30 at +00:00 stays on that same day. The result has Kind Unspecified.
		/// </summary>
		private static DateTime? GetValueDate(XmlElement row, string xpath)
		{
			var result = GetValueDateTimeOffset(row, xpath);
			if (result != null)
			{
				return result.Value.Date;
			}
			return null;
		}
		/// <summary>
		/// Converts to a fixed +10:00 offset with no daylight saving, then drops the offset. For
		/// example, 14:00 at +00:00 becomes 00:00 on the following day, as a DateTime with Kind
		/// Unspecified.
		/// </summary>
		private static DateTime? GetValueDateTime(XmlElement row, string xpath)
		{
			var result = GetValueDateTimeOffset(row, xpath);
			if (result != null)
			{
				var resultAestClock = result.Value.ToOffset(new TimeSpan(10, 0, 0));

				return resultAestClock.DateTime;
			}
			return null;
		}
	}
}
