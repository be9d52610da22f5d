/*
 * Collects the client's route strings in nested static classes, one for each feature area, so
 * navigation and route definitions can refer to a named constant instead of a literal. Every
 * member is a compile-time constant except PerspectiveExchange.PrivateSession, which builds a
 * route from a session code at call time. The outer class is abstract and has only static members,
 * so nothing here holds state or needs setup.
 */
namespace Landeza.Client.SharedComponents;

/// <summary>
///     Constant paths used in the Blazor client.
///     Use these constants in place of literal routes in the App or Routes component.
/// </summary>
public abstract class ClientPaths
{
    /// <summary>
    ///     Public paths of the perspective exchange pages.
    /// </summary>
    public static class PerspectiveExchange
    {
        /// <summary>
        /// Main and Selected are fixed routes, while a private session needs a code and so is built
        /// by the method below.
        /// </summary>
        public const string Main = "/perspective-exchange/main";
        public const string Selected = "/perspective-exchange/selected";
        /// <summary>
        /// Inserts sessionCode into the path as given, with no encoding, so it must already be a
        /// single valid path segment; for example "abc" gives
        /// "/perspective-exchange/questions/abc/session".
        /// </summary>
        public static string PrivateSession(string sessionCode) => $"/perspective-exchange/questions/{sessionCode}/session";
    }

    public static class Admin
    {
        /// <summary>
        /// Main points at the activities page, not at a bare "/admin" route.
        /// </summary>
        public const string Main = "/admin/activities";
        public const string BackendLogs = "/admin/logs";
        public const string Design = "/admin/design";
    }

    public static class Discussions
    {
        public const string Main = "/discussions/main";
        public const string Ended = "/discussions/ended";
    }

    public static class GeneralSettings
    {
        public const string Main = "/settings/main";
        /// <summary>
        /// Settings has separate ClientLogs, while backend logs sit under Admin.BackendLogs.
        /// </summary>
        public const string ClientLogs = "/settings/logs";
        public const string App = "/settings/app";
    }

    public static class Groups
    {
        public const string Main = "/groups/main";
        public const string Insert = "/groups/insert";
        public const string Update = "/groups/update";
    }

    public static class Home
    {
        /// <summary>
        /// The root route, so Home.Main matches the site's start page.
        /// </summary>
        public const string Main = "/";
        public const string Signup = "/signup";
        public const string Login = "/login";
        public const string RecoverPassword = "/recover-password";
        public const string Logout = "/logout";
    }

    public static class Scan
    {
        public const string Main = "/scan";
        /// <summary>
        /// Settings is nested under the Scan.Main path.
        /// </summary>
        public const string Settings = "/scan/settings";
    }

    public static class Support
    {
        public const string Main = "/support/main";
    }

    public static class Timelines
    {
        public const string Main = "/timelines/main";
        public const string Categories = "/timelines/categories";
    }

    public static class Unwanted
    {
        /// <summary>
        /// Unwanted has one route, which does not follow the "/area/main" pattern of most other
        /// areas.
        /// </summary>
        public const string Main = "/wechat";
    }

    public static class Workouts
    {
        public const string Main = "/workouts/main";
        public const string HIITTimer = "/workouts/hiit-timer";
        public const string Programs = "/workouts/programs";
        public const string Exercises = "/workouts/exercises";
        public const string Equipment = "/workouts/equipment";
        public const string History = "/workouts/history";
        public const string BodyWeightLogs = "/workouts/body-weight-logs";
        public const string Share = "/workouts/share";
        public const string Clients = "/workouts/clients";
    }
}
