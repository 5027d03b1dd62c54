using System;
using App.Core.ErrorReport;

namespace Pririnor.App.ErrorReport.Configuration
{
    /// <summary>
    /// The mail account error reports are sent through: settings of this machine, the environment
    /// variables PRIRINOR_SMTP_FROM, _TO, _HOST, _PORT (default 587), _USER and _PASSWORD.
    /// </summary>
    public class ProductionErrorReportEmailConfiguration : IErrorReportEmailConfiguration
    {
        public string From => Setting("FROM");
        public string To => Setting("TO");
        public string SmtpHost => Setting("HOST");
        public int SmtpPort => int.TryParse(Setting("PORT"), out var port) ? port : 587;
        public string SmtpUser => Setting("USER");
        public string SmtpUserPassword => Setting("PASSWORD");

        private static string Setting(string name) => Environment.GetEnvironmentVariable("PRIRINOR_SMTP_" + name);
    }
}
