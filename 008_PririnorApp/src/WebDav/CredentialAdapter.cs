/*
 * Exposes a CredentialManagement.Credential through ICredential, with every property reading or
 * writing the wrapped Instance directly. Load, Save and Delete return that object's own result, so
 * the adapter keeps no state beyond the reference. Disposing the adapter disposes the wrapped
 * credential.
 */
using System;
using Common.WebDav;
using System.Security;

namespace Pririnor.App.WebDav
{
    public class CredentialAdapter : ICredential, IDisposable
    {
        public CredentialAdapter(CredentialManagement.Credential c)
        {
            this.Instance = c;
        }

        public CredentialAdapter()
        {
            this.Instance = new CredentialManagement.Credential();
        }

        /// <summary>
        /// Target is assigned only after Instance exists, because the property setter writes
        /// straight into it.
        /// </summary>
        public CredentialAdapter(string target)
        {
            this.Instance = new CredentialManagement.Credential();
            this.Target = target;
        }

        public CredentialManagement.Credential Instance { get; private set; }

        public string Target 
        {
            get { return this.Instance.Target; } set { this.Instance.Target = value;} 
        }

        public string Username
        {
            get { return this.Instance.Username; } set { this.Instance.Username = value; }
        }

        public SecureString SecurePassword
        {
            get { return this.Instance.SecurePassword; }  set { this.Instance.SecurePassword = value; }
        }

        public CredentialType Type 
        { 
            // Enum values are converted by numeric cast in both directions, so each CredentialType
            // member must share its underlying number with the matching CredentialManagement
            // member, or the value silently maps to a different or unnamed member.
            get { return (CredentialType)this.Instance.Type; } set { this.Instance.Type = (CredentialManagement.CredentialType)value; } 
        }

        public PersistenceType PersistenceType
        {
            get { return (PersistenceType)this.Instance.PersistanceType; }
            set { this.Instance.PersistanceType = (CredentialManagement.PersistanceType)value; }
        }

        public bool Load()
        {
            return this.Instance.Load();
        }

        public bool Delete()
        {
            return this.Instance.Delete();
        }

        public bool Save()
        {
            return this.Instance.Save();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null-conditional call lets disposal go ahead when Instance is null, as it is
                // when the first constructor receives null.
                this.Instance?.Dispose();
            }
        }
    }
}
