/*
 * Pins down the behavior of the shared JSON formatter, of HTTP content written and read through
 * it, of the configured authorization types manager, and of the not-found error. Sample is
 * registered as a known type once when the test assembly loads, and the JSON and HTTP tests rely
 * on that registration. The manager tests build a fresh manager on each call from fixed lists. The
 * only state they share is the formatter's global known-type list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Autodesk.RevitServer.Enterprise.Authorization.ClientServer;
using Autodesk.RevitServer.Enterprise.Authorization.ClientServer.Configuration;
using Autodesk.RevitServer.Enterprise.Authorization.ClientServer.Managers;
using Newtonsoft.Json;
using Xunit;

namespace Authorization.ClientServer.Tests
{
    public class Sample
    {
        public string Name { get; set; }
        public string Note { get; set; }
        public DateTime When { get; set; }

        /// <summary>
        /// A module initializer runs once when the assembly loads, before any test, so every test
        /// sees Sample as known whatever order the tests run in.
        /// </summary>
        [ModuleInitializer]
        internal static void RegisterAsKnownType()
        {
            JsonNetFormatter.Instance.KnownTypes.Add(typeof(Sample));
        }
    }

    public class JsonTests
    {
        /// <summary>
        /// Note stays null so the serializer test can check that nulls are omitted. When is built
        /// without a DateTimeKind, so it serializes with no offset suffix.
        /// </summary>
        static readonly Sample Value = new Sample { Name = "model", When = new DateTime(2026, 12, 13, 10, 30, 0) };

        /// <summary>
        /// Deserialize reads from a stream, so the JSON text is wrapped as UTF-8 bytes in a new
        /// memory stream; the stream is never disposed.
        /// </summary>
        static Stream ToStream(string json)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(json));
        }

        [Fact]
        public void SerializeWritesSimpleTypeNameIsoDateAndLeavesNullsOut()
        {
            string json = JsonNetFormatter.Instance.Serialize(Value);

            // The expected $type holds only the namespace-qualified class name and the assembly
            // name, with no version or public key.
            Assert.Contains("\"$type\":\"Authorization.ClientServer.Tests.Sample, Authorization.ClientServer.Tests\"", json);
            Assert.Contains("\"When\":\"2026-12-13T10:30:00\"", json);
            Assert.DoesNotContain("Note", json);
        }

        [Fact]
        public void DeserializeRestoresConcreteTypeFromTypeName()
        {
            // Asking for object leaves the formatter only the $type name to choose the class, so
            // the result is a Sample only if that name resolves to a known type.
            object read = JsonNetFormatter.Instance.Deserialize(typeof(object), ToStream(JsonNetFormatter.Instance.Serialize(Value)));

            var sample = Assert.IsType<Sample>(read);
            Assert.Equal(Value.Name, sample.Name);
            Assert.Equal(Value.When, sample.When);
        }

        [Fact]
        public void DeserializeRefusesTypeThatIsNotKnown()
        {
            // The dictionary type was never added to KnownTypes, so reading its JSON back as
            // object is expected to be refused.
            string json = JsonNetFormatter.Instance.Serialize(new Dictionary<string, string> { ["Name"] = "model" });

            Assert.Throws<JsonSerializationException>(() => JsonNetFormatter.Instance.Deserialize(typeof(object), ToStream(json)));
        }

        [Fact]
        public void DeserializeGenericReadsTypedValue()
        {
            // The JSON carries no $type, so the generic overload takes the target type from its
            // type argument.
            Sample read = JsonNetFormatter.Instance.Deserialize<Sample>(ToStream("{\"Name\":\"folder\",\"When\":\"2026-01-02T03:04:05\"}"));

            Assert.Equal("folder", read.Name);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), read.When);
        }
    }

    public class HttpContentTests
    {
        static readonly MediaTypeFormatter[] Formatters = { JsonNetFormatter.Instance };

        [Fact]
        public async Task ObjectContentRoundTripsAsApplicationJson()
        {
            var content = new ObjectContent<Sample>(new Sample { Name = "project" }, JsonNetFormatter.Instance);

            // The formatter alone decides the content type, and it sets application/json.
            Assert.Equal("application/json", content.Headers.ContentType.MediaType);
            Sample read = await content.ReadAsAsync<Sample>(Formatters);
            Assert.Equal("project", read.Name);
        }

        [Fact]
        public async Task OtherMediaTypeIsRefused()
        {
            // The body is valid JSON; only the text/plain media type makes the single formatter
            // decline it, so the read has no formatter left and throws.
            var content = new StringContent("{\"Name\":\"project\"}", Encoding.UTF8, "text/plain");

            await Assert.ThrowsAsync<UnsupportedMediaTypeException>(() => content.ReadAsAsync<Sample>(Formatters));
        }
    }

    public class ConfiguredTypesTests
    {
        static readonly Type[] Filters =
        {
            typeof(AccountGuidFilter), typeof(CreatedByFilter), typeof(ResourceGuidFilter), typeof(TagFilter), typeof(ResourcePathFilter)
        };

        /// <summary>
        /// The GUID is optional so one test can pass a string that does not parse, and the fixed
        /// lists let results be compared exactly.
        /// </summary>
        static IAuthorizationTypesManager Manager(string tempAccountGuid = "6f9619ff-8b86-d011-b42d-00cf4fc964ff")
        {
            return new AuthorizationTypesManager
            {
                TempAccountGuid = tempAccountGuid,
                ResourceTypes = new List<string> { ResourceType.Project.ToString(), ResourceType.Model.ToString() },
                ActionTypes = new List<string> { ActionType.Read.ToString() },
                FilterTypes = Filters.Select(t => t.FullName + ", " + t.Assembly.GetName().Name).ToList()
            };
        }

        [Fact]
        public void ManagerAnswersConfiguredListsAndGuid()
        {
            IAuthorizationTypesManager manager = Manager();

            Assert.Equal(new Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff"), manager.GetTempAccountGuid());
            Assert.Equal(new[] { "Project", "Model" }, manager.GetConfiguredResourceTypes());
            Assert.Equal(new[] { "Read" }, manager.GetConfiguredActionTypes());
            // Five filter names were configured, one for each entry in Filters.
            Assert.Equal(5, manager.GetConfiguredFilterTypes().Count);
        }

        [Fact]
        public void TempAccountGuidThatIsNoGuidThrows()
        {
            Assert.Throws<FormatException>(() => Manager("not-a-guid").GetTempAccountGuid());
        }

        [Theory]
        [InlineData(typeof(AccountGuidFilter), "Resource.AccountGuid = {0}")]
        [InlineData(typeof(CreatedByFilter), "Resource.CreatedBy = {0}")]
        [InlineData(typeof(ResourceGuidFilter), "Resource.Guid = {0}")]
        [InlineData(typeof(TagFilter), "Tag.TagValue = {0}")]
        [InlineData(typeof(ResourcePathFilter), "Resource.Source = {0}")]
        public void FilterDefinitionIsLoadedByClassName(Type filter, string definition)
        {
            // The lookup key is the full name without the assembly, while each configured entry
            // also carries the assembly name.
            Assert.Equal(definition, Manager().GetFilterTypeDef(filter.FullName));
        }

        [Fact]
        public void FilterNotConfiguredThrows()
        {
            // Sample was never configured as a filter, so its name has no definition.
            Assert.Throws<KeyNotFoundException>(() => Manager().GetFilterTypeDef(typeof(Sample).FullName));
        }
    }

    public class ErrorTests
    {
        [Fact]
        public void ResourceNotFoundKeepsIdAndIsAnAuthorizationException()
        {
            // The lambda is wrapped as an Action so ThrowsAny can check for the base type, which
            // any subclass satisfies.
            AuthorizationException error = Assert.ThrowsAny<AuthorizationException>(new Action(() => throw new ResourceNotFoundException(42)));

            Assert.Equal(42, Assert.IsType<ResourceNotFoundException>(error).Id);
            // The id given to the constructor, here 42, must show up in the message text as well
            // as in Id.
            Assert.Contains("42", error.Message);
        }
    }
}
