/*
 * Scope of an export file: Global (1), Org (10) or Participant (100).
 */
namespace BraroLio.Settlements.Model.Enums;

public enum ExportFileScope
{
    Global = 1,
    Org = 10,
    Participant = 100,
}
