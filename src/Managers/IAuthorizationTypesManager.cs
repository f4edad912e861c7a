using System;
using System.Collections.Generic;

namespace Autodesk.RevitServer.Enterprise.Authorization.ClientServer.Managers
{
    /// <summary>
    /// Exposes configured resource, action and filter types as strings. Filter definitions are
    /// looked up by full filter class name and return a condition template in which {0} marks the
    /// value.
    /// </summary>
    public interface IAuthorizationTypesManager
    {
        /// <summary>
        /// Get an instance of System.Guid for TempAccountGuid
        /// </summary>
        /// <returns></returns>
        Guid GetTempAccountGuid();

        /// <summary>
        /// Get supported resource types.
        /// </summary>
        List<string> GetConfiguredResourceTypes();

        /// <summary>
        /// Get supported action types.
        /// </summary>
        List<string> GetConfiguredActionTypes();

        /// <summary>
        /// Get supported filter types.
        /// </summary>
        List<string> GetConfiguredFilterTypes();

        /// <summary>
        /// Get defnition for the filter.
        /// </summary>
        /// <param name="className"> Full filter class name (e.g. "...Configuration.AccountGuidFilter")</param>
        /// <returns>Filter defnition (e.g. Resource.AccountGuid = {0})</returns>
        string GetFilterTypeDef(string className);
    }
}
