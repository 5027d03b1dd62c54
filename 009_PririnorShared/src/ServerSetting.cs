using System;
using System.Text.RegularExpressions;

namespace Pririnor.Shared
{
  /// <summary>
  /// The PRIRINOR_SERVER environment variable (e.g. "http://127.0.0.1:5080"), when set, points the
  /// programs at that server instead of the one the configurations name: an address keeps its path
  /// and takes that scheme and host ("wss://host/2.1/subscribe" becomes
  /// "ws://127.0.0.1:5080/2.1/subscribe"). Unset, every address stays as written.
  /// </summary>
  public static class ServerSetting
  {
    public static string Apply(string address)
    {
      var server = Environment.GetEnvironmentVariable("PRIRINOR_SERVER")?.TrimEnd('/');
      var origin = Regex.Match(address, @"^(\w+)://[^/]+");
      if (string.IsNullOrEmpty(server) || !origin.Success)
        return address;

      // http -> ws and https -> wss for web socket addresses.
      var target = origin.Groups[1].Value.StartsWith("ws") ? "ws" + server.Substring(4) : server;
      return target + address.Substring(origin.Length);
    }
  }
}
