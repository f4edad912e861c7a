/*
 * Supplies one query condition per filterable field, each with a {0} slot for the value.
 * AuthorizationTypesManager creates these classes by name through reflection and caches the
 * strings their GetFilterDefinition returns.
 */
using System;

namespace Autodesk.RevitServer.Enterprise.Authorization.ClientServer.Configuration
{
    public class AccountGuidFilter : IFilter
    {
        public string GetFilterDefinition()
        {
            return "Resource.AccountGuid = {0}";
        }
    }

    public class CreatedByFilter : IFilter
    {
        public string GetFilterDefinition()
        {
            return "Resource.CreatedBy = {0}";
        }
    }

    public class ResourceGuidFilter : IFilter
    {
        public string GetFilterDefinition()
        {
            return "Resource.Guid = {0}";
        }
    }

    public class TagFilter : IFilter
    {
        public string GetFilterDefinition()
        {
            // This condition is on Tag.TagValue, not on a Resource field like the others.
            return "Tag.TagValue = {0}";
        }
    }

    public class ResourcePathFilter : IFilter
    {
        public string GetFilterDefinition()
        {
            return "Resource.Source = {0}";
        }
    }
}
