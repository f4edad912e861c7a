/*
 * Lists resource kinds and CRUD actions, each with None as its zero default, and declares IFilter
 * for classes that return a filter condition string.
 */
using System;

namespace Autodesk.RevitServer.Enterprise.Authorization.ClientServer.Configuration
{
    public enum ResourceType
    {
        None,
        Account,
        Project,
        Folder,
        Model
    }

    /// <summary>
    /// Action types supported for a given policy
    /// </summary>
    public enum ActionType
    {
        None,
        Create,
        Read,
        Update,
        Delete
    }

    public interface IFilter
    {
        string GetFilterDefinition();
    }
}
