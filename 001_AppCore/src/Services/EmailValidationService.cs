/*
 * Validates a list of addresses separated by semicolons. ValidateEmails splits the input, trims
 * each entry and classifies it through ValidateEmail, which checks for empty input, then length,
 * then format. Valid entries go into Emails and invalid ones go into InvalidEmails with their
 * error, in both cases without duplicates. Blank entries are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace App.Core.Services
{
    public class EmailValidationResult
    {
        public EmailValidationResult()
        {
            Emails = new List<string>();
            InvalidEmails = new Dictionary<string, EmailValidationError>();
        }

        public bool IsValidInput { get; set; }
        public Dictionary<string, EmailValidationError> InvalidEmails { get; set; }
        public List<string> Emails { get; set; }
    }

    public class EmailValidationService : IEmailValidationService
    {
        private static List<string> EmailsToList(string emailAdresses)
        {
            return emailAdresses.Split(';').ToList();
        }

        private static EmailValidationError ValidateEmail(string email)
        {
            if (String.IsNullOrEmpty(email))
            {
                return EmailValidationError.InputIsEmpty;
            }
            else if (email.Length < 7 || email.Length > 60)
            {
                return EmailValidationError.InvalidLength;
            }
            else if (IsValidEmailFormat(email) == false)
            {
                return EmailValidationError.InvalidFormat;
            }
            return EmailValidationError.None;
        }

        private static bool IsValidEmailFormat(string email)
        {
            return Regex.IsMatch(email, "^[a-zA-Z0-9\\.\\\\_\\-]+@[a-zA-Z0-9\\.\\\\_\\-]+\\.(xn--)?[a-zA-Z0-9]{2,}$", RegexOptions.ECMAScript);
        }

        public EmailValidationResult ValidateEmails(string emails)
        {
            var result = new EmailValidationResult();
            var emailsAsList = EmailsToList(emails);

            foreach (var email in emailsAsList)
            {
                var currentEmail = email.Trim();
                var emailValidationError = ValidateEmail(currentEmail);

                switch (emailValidationError)
                {
                    case EmailValidationError.None:
                        if (result.Emails.Contains(currentEmail) == false)
                        {
                            result.Emails.Add(currentEmail);
                        }
                        break;
                    case EmailValidationError.InputIsEmpty:
                        continue;
                    default:
                        // For a repeated invalid address, the first error recorded is kept.
                        if (result.InvalidEmails.ContainsKey(currentEmail) == false)
                        {
                            result.InvalidEmails.Add(currentEmail, emailValidationError);
                        }
                        break;
                }
            }
            // Input with no usable entries, such as "" or ";;", is invalid even though nothing
            // failed.
            result.IsValidInput = result.InvalidEmails.Count == 0 && result.Emails.Count > 0;
            return result;
        }
    }
}
