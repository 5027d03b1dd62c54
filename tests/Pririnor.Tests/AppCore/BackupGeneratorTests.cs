/*
 * Contact and calendar backup JSON is turned into vCard and iCal text through the same chain that
 * restore builds. The OS family on a Backup picks the deserializer, a mapper turns the common
 * model into vCard or iCal objects, and a generator writes them with one shared Internet-message
 * writer factory. The tests check escaping, label mapping, UTC conversion, refusal of an unknown
 * family, and line folding by that writer.
 */
using App.Core.Adapter;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.CalendarDeserializer;
using App.Core.BackupAndRestore.CalendarDeserializer.Android.V0;
using App.Core.BackupAndRestore.CalendarDeserializer.IOS.V0;
using App.Core.BackupAndRestore.ContactsDeserializer;
using App.Core.BackupAndRestore.ICal.Generator;
using App.Core.BackupAndRestore.ICal.Unparser;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using App.Core.BackupAndRestore.VCard.Generator;
using App.Core.BackupAndRestore.VCard.Unparser;
using Common.Adapter;
using Xunit;
using AndroidContacts = App.Core.BackupAndRestore.ContactsDeserializer.Android.V0;
using IosContacts = App.Core.BackupAndRestore.ContactsDeserializer.IOS.V0;

namespace Pririnor.Tests.AppCore;

/// <summary>Contacts and calendars of mobile backups, from their JSON to vCard and iCal text, as restore joins the parts.</summary>
public class BackupGeneratorTests
{
    /// <summary>
    /// One token provider instance is passed both to the writer factory and to the line folder that
    /// the factory uses.
    /// </summary>
    private static readonly InternetMessageFormatLexicalTokenProvider Tokens = new();
    /// <summary>
    /// This factory is shared by ToVCard, ToICal and the folding test, so all of them write through
    /// the same folding writer.
    /// </summary>
    private static readonly InternetMessageFormatWriterFactory WriterFactory =
        new(new StringBuilderFactory(), Tokens, new InternetMessageFormatLogicalLineFolder(Tokens));

    /// <summary>
    /// Returns one text for all contacts in the JSON: the deserializer picked by osFamily reads
    /// them, the mapper converts them to vCard contacts, and a single Generate call writes them.
    /// </summary>
    private static string ToVCard(string osFamily, string json)
    {
        var factory = new ContactsDeserializerFacotry(new JsonConvertAdapter(), IosContacts.IosContactsMapper.Create(), AndroidContacts.AndroidContactsMapper.Create());
        // Only OsFamily is set on the Backup, and it alone decides which mapper the factory hands
        // out.
        var contacts = factory.CreateContactsDeserializer(new Backup { OsFamily = osFamily }).DeserializeContacts(json);
        var generator = new VCardGenerator(new VCardUnparser(WriterFactory), new VCardUnparserListener(),
            new VCardParseTreeFactory(new VCardContextFactory(), new VCardPropertyNameProvider()));
        // Generate gets the whole mapped list, so several contacts come back as one string holding
        // one card each.
        return generator.Generate(CommonContactsToVCardContactsMapper.Create().Map(contacts));
    }

    /// <summary>
    /// Writes each calendar separately and joins the results with no separator, so two calendars
    /// give two complete VCALENDAR blocks one after the other.
    /// </summary>
    private static string ToICal(string osFamily, string json)
    {
        var factory = new CalendarsDeserializerFactory(new JsonConvertAdapter(), IosCalendarMapper.Create(), AndroidCalendarMapper.Create());
        var calendars = factory.CreateCalendarDeserializer(new Backup { OsFamily = osFamily }).DeserializeCalendars(json);
        var generator = new ICalGenerator(new ICalUnparser(WriterFactory), new ICalUnparserListener(), new ICalParseTreeFactory());
        return string.Join("", CommonCalendarsToICalCalendarsMapper.Create().Map(calendars).Select(generator.Generate));
    }

    [Fact]
    public void AndroidContactBecomesAVCard4WithEscapedTextAndMappedLabels()
    {
        // "Lee; Jr" and "Acme, Inc" hold the characters that vCard text must escape, and labelType
        // numbers stand in for the labels left empty.
        var text = ToVCard("android", """
            {"bytes":10,"count":1,"contacts":[{"firstName":"Ann","middleName":"B","lastName":"Lee; Jr","birthday":"1990-05-17",
             "company":"Acme, Inc","emailAddresses":[{"address":"ann@example.org","label":"","labelType":2}],
             "numbers":[{"number":"+49 30 123","label":"","labelType":2}],
             "postalAddresses":[{"country":"DE","city":"Berlin","street":"Main 1","label":"","labelType":1}]}]}
            """);

        // Every line ends in CRLF, so the last element of the split is empty, which is why END is
        // read from lines[^2].
        var lines = text.Split("\r\n");
        // FN joins first, middle and last name with spaces, and the ';' inside the last name
        // becomes "\;".
        Assert.Equal(["BEGIN:VCARD", "VERSION:4.0", "FN:Ann B Lee\\; Jr"], lines[..3]);
        // N keeps the vCard order family;given;additional;prefix;suffix, with the two unused parts
        // left empty.
        Assert.Contains("N:Lee\\; Jr;Ann;B;;", lines);
        // The ISO date 1990-05-17 is written in basic form, without dashes.
        Assert.Contains("BDAY:19900517", lines);
        Assert.Contains("ORG:Acme\\, Inc", lines);
        // Only the start and end of the line are fixed, so any further parameters between TYPE and
        // the value are allowed.
        Assert.Contains(lines, l => l.StartsWith("EMAIL;TYPE=work") && l.EndsWith(":ann@example.org"));
        // Android's labelType 2 for a number is Mobile, which counts as a home number.
        Assert.Contains(lines, l => l.StartsWith("TEL;TYPE=") && l.Contains("home") && l.EndsWith(":+49 30 123"));
        // ADR keeps the vCard order of post box, extended, street, locality, region, postal code
        // and country, so only street, city and country are filled.
        Assert.Contains(lines, l => l.StartsWith("ADR;TYPE=home") && l.EndsWith(":;;Main 1;Berlin;;;DE"));
        Assert.Equal("END:VCARD", lines[^2]);
    }

    [Fact]
    public void IosContactsBecomeOneVCardEach()
    {
        // iOS entries carry text labels such as "work" and "home" in place of Android's labelType
        // numbers.
        var text = ToVCard("ios", """
            {"bytes":10,"count":2,"contacts":[{"firstName":"Ann","lastName":"Lee","numbers":[{"number":"1","label":"work"}]},
             {"firstName":"Bob","emailAddresses":[{"address":"bob@example.org","label":"home"}]}]}
            """);

        // Splitting on the marker gives one more part than there are markers, so 2 means exactly
        // two cards.
        Assert.Equal(2, text.Split("BEGIN:VCARD").Length - 1);
        // With no middle name no double space appears, and Bob, who has no last name, gets no
        // trailing space.
        Assert.Contains("FN:Ann Lee\r\n", text);
        Assert.Contains("FN:Bob\r\n", text);
    }

    [Theory]
    [InlineData("android")]
    [InlineData("ios")]
    public void CalendarEventsBecomeICalEventsInUtc(string osFamily)
    {
        // The same JSON goes to both deserializers. The start is an ISO string with a +01:00
        // offset and the end is Unix milliseconds: 1709647620000 ms is 2024-03-05 14:07:00 UTC.
        var text = ToICal(osFamily, """
            {"bytes":10,"count":1,"calendars":[{"id":"c1","title":"Work","events":[{"id":"e1","title":"Review","allDay":false,
             "start":"2024-03-05T14:07:00+01:00","end":1709647620000,"note":"Bring notes","location":"Room 4"}]}]}
            """);

        var lines = text.Split("\r\n");
        Assert.Equal("BEGIN:VCALENDAR", lines[0]);
        Assert.Contains("BEGIN:VEVENT", lines);
        // 14:07 at +01:00 is 13:07 UTC, written in basic form with a Z suffix.
        Assert.Contains("DTSTART:20240305T130700Z", lines);
        Assert.Contains("DTEND:20240305T140700Z", lines);
        Assert.Contains("SUMMARY:Review", lines);
        Assert.Contains("LOCATION:Room 4", lines);
        // iCal names are case-insensitive (RFC 5545), and the listener writes its END as "End".
        Assert.Equal("END:VCALENDAR", lines[^2], ignoreCase: true);
    }

    [Fact]
    public void BackupsOfOtherSystemsAreRefused()
    {
        var factory = new ContactsDeserializerFacotry(new JsonConvertAdapter(), IosContacts.IosContactsMapper.Create(), AndroidContacts.AndroidContactsMapper.Create());
        // "Android" with a capital A is refused as soon as the deserializer is created, although
        // ToVCard accepts "android".
        Assert.Throws<NotSupportedException>(() => factory.CreateContactsDeserializer(new Backup { OsFamily = "Android" }));
    }

    [Fact]
    public void LongLinesAreFoldedAfter78CharactersAndEveryLineEndsInCrlf()
    {
        var writer = WriterFactory.CreateWriter();
        // The logical line "NOTE:" plus 195 x is 200 characters long.
        writer.Write("NOTE:");
        writer.Write(new string('x', 195));
        writer.Flush();
        writer.WriteLogicalLine("");

        var physical = writer.GetText().Split("\r\n");
        // 78 characters stay on the first line. Each continuation line is a space plus up to 78
        // characters, so 78 + 78 + 44 = 200 gives lengths 78, 79 and 45. The two zeros come from
        // the line ends written by Flush and by the empty WriteLogicalLine.
        Assert.Equal([78, 79, 45, 0, 0], physical.Select(l => l.Length));
        Assert.All(physical.Skip(1).Take(2), l => Assert.StartsWith(" ", l));
        // Dropping the leading space of each continuation line and joining the parts gives back
        // the exact logical line, so folding adds nothing but CRLF and a space.
        Assert.Equal("NOTE:" + new string('x', 195), string.Concat(physical.Take(3).Select((l, i) => i == 0 ? l : l[1..])));
    }
}
