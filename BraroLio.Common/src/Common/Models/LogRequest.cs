/*
 * Plain carrier of string fields for a log entry: user, entity, organization, severity, action and
 * details.
 */
using Common.Enums;

namespace Common.Models
{
    public class LogRequest
    {
        public string User { get; set; }
        public string Entity { get; set; }
        public string Org { get; set; }
        public string Severity { get; set; }
        public string Action { get; set; }
        public string Details { get; set; }
    }
}
