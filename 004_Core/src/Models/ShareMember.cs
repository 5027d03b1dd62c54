/*
 * Plain data holder pairing a Pid with a file-or-not flag.
 */
namespace Core.Models;
public class ShareMember
{
	public string Pid { get; set; }
	public bool IsFile { get; set; }
}
