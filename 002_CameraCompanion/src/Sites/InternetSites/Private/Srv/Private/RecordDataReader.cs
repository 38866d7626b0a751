/*
 * Parses a raw DNS response into an SrvRecord by reading the header, question, answer, authority
 * and additional sections in that order. All of them use one DataReader whose position advances
 * with every read, so each section must be read completely before the next one starts. The counts
 * in the header decide how many records each section reads. Since DataReader returns 0 past the
 * end of the data, truncated input yields zero fields and "." names instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class RecordDataReader : IRecordDataReader
    {
        /// <inheritdoc />
        public SrvRecord ParseData(IEnumerable<byte> recordData)
        {
            Parameter.RequiresNotNull(recordData, nameof(recordData));

            // ToArray copies the sequence once, and the reader starts at offset 0.
            var dataReader = new DataReader(recordData.ToArray());

            // The header is six big-endian 16-bit fields, 12 bytes in all: id, flags, then the
            // question, answer, authority and additional counts.
            var header = CreateHeader(dataReader);

            var question = CreateQuestion(header.NbrOfQuestions, dataReader);

            var answer = CreateAnswer(header.NbrOfAnswers, dataReader);

            var authoritySection = CreateAuthoritySection(header.NbrOfAuthorities, dataReader);

            var additionalSection = CreateAdditionalSection(header.NbrOfAdditionals, dataReader);

            return new SrvRecord(header, question, answer, authoritySection, additionalSection);
        }

        private static Header CreateHeader(DataReader dataReader)
        {
            return new Header(
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16());
        }

        private static Question CreateQuestion(int nbrOfQuestions, DataReader dataReader)
        {
            var questions = new List<Question>();

            // Every question is read, even though only the first is kept, so that the reader ends
            // up at the start of the answer section.
            for (var x = 0; x < nbrOfQuestions; x++)
            {
                questions.Add(
                    new Question(
                        dataReader.ReadDomainName(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadUInt16()));
            }

            // Returns null when the header reports zero questions.
            return questions.FirstOrDefault();
        }

        private static Answer CreateAnswer(int nbrOfAnswers, DataReader dataReader)
        {
            var answers = new List<Answer>();

            // Each answer is read with the SRV layout: name, type, class, 32-bit TTL, data length,
            // priority, weight, port and target name. Reading all of them keeps the position right
            // for the authority section.
            for (var x = 0; x < nbrOfAnswers; x++)
            {
                answers.Add(
                    new Answer(
                        dataReader.ReadDomainName(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadUInt32(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadDomainName()));
            }

            // Only the first answer is kept, and it is null when the count is zero.
            return answers.FirstOrDefault();
        }

        private static IEnumerable<Authority> CreateAuthoritySection(int nbrOfAuthorities, DataReader dataReader)
        {
            var authorities = new List<Authority>();

            for (var x = 0; x < nbrOfAuthorities; x++)
            {
                authorities.Add(
                    new Authority(
                        dataReader.ReadDomainName(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadUInt32(),
                        dataReader.ReadUInt16(),
                        dataReader.ReadDomainName()));
            }

            return authorities;
        }

        private static IEnumerable<Additional> CreateAdditionalSection(int nbrOfAdditionals, DataReader dataReader)
        {
            var additionals = new List<Additional>();

            for (var x = 0; x < nbrOfAdditionals; x++)
            {
                var name = dataReader.ReadDomainName();
                var type = dataReader.ReadUInt16();
                var recordClass = dataReader.ReadUInt16();
                var ttl = dataReader.ReadUInt32();
                var dataLength = dataReader.ReadUInt16();
                // The record's own length decides how many bytes are taken, so data of any record
                // type is consumed whole before the next record.
                var data = dataReader.ReadBytes(dataLength);

                additionals.Add(
                    new Additional(
                        name,
                        type,
                        recordClass,
                        ttl,
                        dataLength,
                        data.Length == 4 || data.Length == 16 ? new IPAddress(data) : IPAddress.Any));
            }

            return additionals;
        }
    }
}
