/*
 * Carries a domain name, server name and user credentials together, and its text form is just
 * DomainName.
 */
namespace melvaLia.GUI.Client.UserControls
  {
  public class DomainServerInfo
    {
    public string DomainName { get; set;}
    public string ServerName { get; set;}
    public string UserName { get; set;}
    public string UserPassword { get; set;}

    public override string ToString ()
      {
      return DomainName;
      }
    }
  }
