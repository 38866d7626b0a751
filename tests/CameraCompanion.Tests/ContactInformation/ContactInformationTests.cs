/*
 * Checks the contact information feature without its WPF dialogs: the stored setting, the parser
 * that turns the details into a XAML TextBlock, and the rule for the company name. The round-trip
 * test writes the setting through one Autofac container and reads it through a second one built
 * over the same temporary folder, so the value has to come from the file rather than from memory.
 * The parser tests load the returned XAML with XElement and compare its direct Run texts and its
 * Hyperlink attributes.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autofac;
using CameraCompanion.Components.ContactInformation;
using CameraCompanion.Configuration.ContactInformation;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.ContactInformation
{
    /// <summary>
    /// The contact information dialogs' view models show a picture (WPF), which the test host cannot load: the setting they
    /// write and read, the parser that turns the details into the text shown and the company name rule are tested here.
    /// </summary>
    public sealed class ContactInformationTests : IDisposable
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// A new folder name per test instance, since xUnit builds one instance for each test;
        /// Dispose checks that the folder exists first because tests that touch no setting may
        /// never create it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-contact-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ContactInformationAddedIsReadBackByANewContainerAndItsDetailsShownWithTheirLinks()
        {
            using (var container = BuildContainer())
            {
                // A fresh folder holds no setting, so the stored value starts without contact
                // information.
                Assert.False(container.Resolve<IContactInformationSetting>().Value.HasContactInformation);
                // Assigning Value stores it; the container is then disposed, so the read below can
                // only see what reached the folder.
                container.Resolve<IContactInformationSetting>().Value = new ContactInformationSerializable
                {
                    CompanyName = "Acme Security",
                    ContactInformationDetails = "Call 555 0100\nhttp://www.acme.example/support",
                    PictureFilePath = Path.Combine(folder, "ContactInfoPicture.png")
                };
            }

            using (var container = BuildContainer())
            {
                var contactInformation = container.Resolve<IContactInformationSetting>().Value;
                Assert.True(contactInformation.HasContactInformation);
                Assert.Equal("Acme Security", contactInformation.CompanyName);
                Assert.Equal(Path.Combine(folder, "ContactInfoPicture.png"), contactInformation.PictureFilePath);

                // The second line is only a link, so the Runs around its Hyperlink are empty: one
                // Run for the first line, then an empty Run before the link and one after it; the
                // link's own text is not a direct Run and so is not counted.
                var details = Parse(container.Resolve<IContactInformationParser>().ParseDetails(contactInformation.ContactInformationDetails));
                Assert.Equal(new[] { "Call 555 0100", string.Empty, string.Empty }, Runs(details));
                Assert.Equal("http://www.acme.example/support", details.Descendants(Xaml + "Hyperlink").Single().Attribute("CommandParameter").Value);
            }
        }

        [Fact]
        public void ParserTurnsEachLineIntoTextAndItsFirstWebOrMailAddressIntoALink()
        {
            var parser = new ContactInformationParser();

            // Three lines: one with a mail address, one with two web addresses and one with none.
            var details = Parse(parser.ParseDetails("Mail support@acme.example today\nSee www.acme.example or www.other.example\nNo link"));

            // Every line ends in a LineBreak, the last one included, so three lines give three.
            Assert.Equal(3, details.Elements(Xaml + "LineBreak").Count());
            // The mail address gets a mailto: prefix, and only the first web address of a line
            // becomes a link; the second stays in the following Run.
            Assert.Equal(
                new[] { "mailto:support@acme.example", "www.acme.example" },
                details.Descendants(Xaml + "Hyperlink").Select(link => link.Attribute("CommandParameter").Value));
            // Links bind Command to LinkCommand of the data context and pass their address as
            // CommandParameter.
            Assert.Equal("{Binding LinkCommand}", details.Descendants(Xaml + "Hyperlink").First().Attribute("Command").Value);
            Assert.Equal(new[] { "Mail ", " today", "See ", " or www.other.example", "No link" }, Runs(details));
        }

        [Fact]
        public void ParserEscapesMarkupAndDropsBracesAndGivesNothingForNoDetails()
        {
            var parser = new ContactInformationParser();

            // Angle brackets, the ampersand and quotes must reach the Text attribute as
            // characters, and the result parsing as XML shows they were escaped; braces are
            // dropped so that a value such as {Binding Sons} is not read as a XAML markup
            // extension.
            var details = Parse(parser.ParseDetails("<b>Acme</b> & {Binding Sons} 'Ltd'"));

            Assert.Equal(new[] { "<b>Acme</b> & Binding Sons 'Ltd'" }, Runs(details));
            Assert.Empty(details.Descendants(Xaml + "Hyperlink"));
            // Null details and details of only white space and line breaks both give an empty
            // string, not an empty TextBlock.
            Assert.Equal(string.Empty, parser.ParseDetails(null));
            Assert.Equal(string.Empty, parser.ParseDetails(" \n "));
        }

        [Fact]
        public void CompanyNameIsNeededOnlyWithDetailsOrAPicture()
        {
            string details = null;
            string picture = null;
            // The rule reads details and picture through lambdas over these locals, so changing
            // the locals below changes what the same rule sees.
            var rule = new ContactInformationValidator(() => details, () => picture);

            // With neither details nor a picture, an empty name passes.
            Assert.True(rule.Validate(string.Empty));
            Assert.True(rule.Validate("Acme Security"));

            details = "Call 555 0100";
            // Once there are details, a name of only white space fails.
            Assert.False(rule.Validate(" "));
            Assert.True(rule.Validate("Acme Security"));

            details = null;
            picture = Path.Combine(folder, "logo.png");
            // A picture alone also makes the name required, and null fails like empty.
            Assert.False(rule.Validate(null));
        }

        /// <summary>
        /// Checks that the root is a TextBlock in the presentation namespace before the tests look
        /// inside it.
        /// </summary>
        private static XElement Parse(string xaml)
        {
            var textBlock = XElement.Parse(xaml);
            Assert.Equal(Xaml + "TextBlock", textBlock.Name);
            return textBlock;
        }

        private static string[] Runs(XElement details)
        {
            // Only direct children, so Runs inside a Hyperlink are left out.
            return details.Elements(Xaml + "Run").Select(run => run.Attribute("Text").Value).ToArray();
        }

        /// <summary>
        /// The module is registered first and the test path after it, so under Autofac's rule that
        /// the last registration wins, both data-path services resolve to the temporary folder.
        /// </summary>
        private IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            return builder.Build();
        }

        /// <summary>
        /// A fixed-value product setting registered as both the application and the current user
        /// data path.
        /// </summary>
        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }
    }
}
