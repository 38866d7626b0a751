using System.Collections.Generic;
using System.Linq;
using System.Net;
using Autofac;
using CameraCompanion.Sites.InternetSites.Private.Srv.Private;
using Xunit;

namespace CameraCompanion.Tests.Sites.InternetSites
{
    /// <summary>
    /// The packets of the SRV lookup that finds an internet site's server: the request the lookup sends to each DNS server
    /// and the reading of the answer it gets back, made here by hand instead of asked of a DNS server.
    /// </summary>
    public sealed class SrvPacketTests
    {
        [Fact]
        public void TheRequestAsksForTheVideoServiceAndTheAnswerIsReadWithItsCompressedNames()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            using (var container = builder.Build())
            {
                var requests = container.Resolve<IRequestBuilder>();
                // Built with the module's registrations, so the real request builder and reader
                // are tested.
                var request = requests.GetSrvRequest("site.example").RequestData.ToArray();

                // A standard query with one question: the SRV record (33) of the internet class (1).
                Assert.Equal(new byte[] { 1, 0, 0, 1, 0, 0, 0, 0, 0, 0 }, request.Skip(2).Take(10));
                // The DNS header is 12 bytes. The first two are the query id.
                var question = request.Skip(12).ToArray();
                Assert.Equal(Name("_telvonex-video", "_tcp", "site", "example").Concat(new byte[] { 0, 33, 0, 1 }), question);
                // A trailing dot on the domain gives the same question.
                Assert.Equal(question, requests.GetSrvRequest("site.example.").RequestData.Skip(12));

                var answer = new List<byte>();
                // The answer carries the request's id.
                answer.AddRange(request.Take(2));
                // The flags are 0x8180. The counts are 1 question, 1 answer, 1 authority and 3
                // additionals.
                answer.AddRange(new byte[] { 0x81, 0x80, 0, 1, 0, 1, 0, 1, 0, 3 });
                answer.AddRange(question);
                // The answer: its name points back at the question's; priority 10, weight 5, port 443 on the target.
                answer.AddRange(new byte[] { 0xC0, 12, 0, 33, 0, 1, 0, 0, 0x0E, 0x10, 0, 24, 0, 10, 0, 5, 0x01, 0xBB });
                // This is the offset of the target's name. The later records point at it with a
                // one-byte offset, so it must stay below 256. Here it is 69.
                var target = answer.Count;
                answer.AddRange(Name("cam", "site", "example"));
                // The authority: the root's name server, whose name ends in a pointer to "site.example" in the question.
                answer.AddRange(new byte[] { 0, 0, 2, 0, 1, 0, 0, 0x0E, 0x10, 0, 5, 2, (byte)'n', (byte)'s', 0xC0, 12 + 16 + 5 });
                // The target's addresses, IPv6 (16 bytes) then IPv4, then a record cut short whose name points forward (not
                // back) and ends the data.
                answer.AddRange(new byte[] { 0xC0, (byte)target, 0, 28, 0, 1, 0, 0, 0x0E, 0x10, 0, 16 });
                // The 16 bytes of the IPv6 address.
                answer.AddRange(IPAddress.Parse("2001:db8::10").GetAddressBytes());
                // The A record's name also points back at the target. Its data is 192.0.2.10.
                answer.AddRange(new byte[] { 0xC0, (byte)target, 0, 1, 0, 1, 0, 0, 0x0E, 0x10, 0, 4, 192, 0, 2, 10 });
                // The "x" label, then a pointer to offset 255, beyond the packet's 151 bytes.
                answer.AddRange(new byte[] { 1, (byte)'x', 0xC0, 0xFF });

                var record = container.Resolve<IRecordDataReader>().ParseData(answer);

                // The id is read big-endian from the first two bytes.
                Assert.Equal((request[0] << 8) | request[1], record.Header.Id);
                Assert.Equal(new[] { 0x8180, 1, 1, 1, 3 }, new[] { record.Header.Flags, record.Header.NbrOfQuestions, record.Header.NbrOfAnswers, record.Header.NbrOfAuthorities, record.Header.NbrOfAdditionals });
                Assert.Equal("_telvonex-video._tcp.site.example.", record.Question.Domain);
                Assert.Equal(new[] { 33, 1 }, new[] { record.Question.QuestionType, record.Question.QuestionClass });
                Assert.Equal("_telvonex-video._tcp.site.example.", record.Answer.Domain);
                Assert.Equal(3600u, record.Answer.TTL);
                // The length 24 is six bytes of priority, weight and port plus the 18 bytes of
                // "cam.site.example".
                Assert.Equal(new[] { 33, 1, 24, 10, 5, 443 }, new[] { record.Answer.AnswerType, record.Answer.AnswerClass, record.Answer.ResponseLength, record.Answer.Priority, record.Answer.Weight, record.Answer.Port });
                Assert.Equal("cam.site.example.", record.Answer.Target);
                var authority = record.AuthorityEntries.Single();
                // The pointer 12 + 16 + 5 = 33 skips the header, the 16 bytes of "_telvonex-video"
                // and the 5 of "_tcp", landing on "site".
                Assert.Equal(new object[] { ".", 2, "ns.site.example." }, new object[] { authority.Domain, authority.AuthorityType, authority.TargetDomain });
                Assert.Equal(
                    new[] { "cam.site.example. 2001:db8::10", "cam.site.example. 192.0.2.10", "x. 0.0.0.0" },
                    record.AdditionalEntries.Select(a => a.Domain + " " + a.Address));
            }
        }

        private static IEnumerable<byte> Name(params string[] labels)
        {
            // Each label is prefixed with its length, and the name ends with a zero byte. For
            // example, Name("cam") is 3, 'c', 'a', 'm', 0.
            return labels.SelectMany(l => new[] { (byte)l.Length }.Concat(l.Select(c => (byte)c))).Concat(new byte[] { 0 });
        }
    }
}
