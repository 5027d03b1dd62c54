namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The fingerprint is the MD5 hash of the content.
    /// </summary>
    public class FingerprintCalculator : IFingerprintCalculator
    {
        private readonly IMd5Calculator _md5Calculator;

        public FingerprintCalculator(IMd5Calculator md5Calculator)
        {
            _md5Calculator = md5Calculator;
        }

        public string Calculate(string filePath) => _md5Calculator.Calculate(filePath);
    }
}
