using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
  /// <summary>
  /// Builds the chain with the default policy: the root must be trusted by the machine and
  /// revocation is checked online.
  /// </summary>
  public class X509ChainAdapter : IX509ChainAdapter
  {
    private readonly X509Chain _chain = new X509Chain();

    public X509ChainStatus[] ChainStatus => _chain.ChainStatus;

    public bool Build(X509Certificate2 certificate) => _chain.Build(certificate);
  }
}
