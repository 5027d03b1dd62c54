/*
 * Turns the numeric label codes and free-text labels on Android addresses, emails and phone
 * numbers into the common label model. Each MapToLabel overload casts the stored code to its
 * platform enum and reduces it to Home, Work or Custom. It keeps the original label text
 * alongside, so a Custom result still carries the source wording.
 */
using App.Core.BackupAndRestore.Contacts.Android.V0;
using App.Core.BackupAndRestore.Contacts.Common;

namespace App.Core.BackupAndRestore.ContactsDeserializer.Android.V0;

public class AndroidContactsLabelMapper : IAndroidContactsLabelMapper
{
	public CommonContactPropertyLabel MapToLabel(AndroidAddress androidAddress)
	{
		return new CommonContactPropertyLabel
		{
			LabelType = MapToLabelType((AndroidAddressLabelType)androidAddress.LabelType),
			LabelText = androidAddress.Label
		};
	}

	public CommonContactPropertyLabel MapToLabel(AndroidEmail androidEmail)
	{
		return new CommonContactPropertyLabel
		{
			LabelType = MapToLabelType((AndroidEmailLabelType)androidEmail.LabelType),
			LabelText = androidEmail.Label
		};
	}

	public CommonContactPropertyLabel MapToLabel(AndroidTelephone androidTelephone)
	{
		return new CommonContactPropertyLabel
		{
			LabelType = MapToLabelType((AndroidTelephoneLabelType)androidTelephone.LabelType),
			LabelText = androidTelephone.Label
		};
	}

	public CommonLabelType MapToLabelType(AndroidAddressLabelType androidAddressLabelType)
	{
		// Any code not listed, including one that matches no enum member after the cast, becomes
		// Custom.
		return androidAddressLabelType switch
		{
			AndroidAddressLabelType.Custom => CommonLabelType.Custom,
			AndroidAddressLabelType.Home => CommonLabelType.Home,
			AndroidAddressLabelType.Work => CommonLabelType.Work,
			_ => CommonLabelType.Custom
		};
	}

	public CommonLabelType MapToLabelType(AndroidEmailLabelType androidEmailLabelType)
	{
		// Only Home and Work keep their meaning. Other and Mobile email labels are folded into
		// Custom.
		return androidEmailLabelType switch
		{
			AndroidEmailLabelType.Custom => CommonLabelType.Custom,
			AndroidEmailLabelType.Home => CommonLabelType.Home,
			AndroidEmailLabelType.Work => CommonLabelType.Work,
			AndroidEmailLabelType.Other => CommonLabelType.Custom,
			AndroidEmailLabelType.Mobile => CommonLabelType.Custom,
			_ => CommonLabelType.Custom
		};
	}

	public CommonLabelType MapToLabelType(AndroidTelephoneLabelType androidTelephoneLabelType)
	{
		// Home is tested before Work, but the two sets share no member, so the order changes no
		// result. For example, Mobile or FaxHome gives Home, Radio or FaxWork gives Work, and
		// anything else gives Custom.
		if (IsHomeType(androidTelephoneLabelType))
		{
			return CommonLabelType.Home;
		}

		if (IsWorkType(androidTelephoneLabelType))
		{
			return CommonLabelType.Work;
		}

		return CommonLabelType.Custom;
	}

	private static bool IsWorkType(AndroidTelephoneLabelType androidTelephoneLabelType)
	{
		// A new four-entry array is built and scanned on every call.
		return new[]
		{
			AndroidTelephoneLabelType.Work,
			AndroidTelephoneLabelType.Radio,
			AndroidTelephoneLabelType.WorkPager,
			AndroidTelephoneLabelType.FaxWork
		}.Contains(androidTelephoneLabelType);
	}

	private static bool IsHomeType(AndroidTelephoneLabelType androidTelephoneLabelType)
	{
		return new[]
		{
			AndroidTelephoneLabelType.Home,
			AndroidTelephoneLabelType.Mobile,
			AndroidTelephoneLabelType.Pager,
			AndroidTelephoneLabelType.FaxHome
		}.Contains(androidTelephoneLabelType);
	}
}
