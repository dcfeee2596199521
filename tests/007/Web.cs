using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using DRAREREX.TALDEVO.WebApplication;

namespace Tests.WebApplication
{
    /// <summary>
    /// Starts the application as its host does (Global) and makes its controllers as MVC does: through
    /// the controller factory, for a request of the given user.
    /// </summary>
    internal static class Web
    {
        static Web()
        {
            typeof(Global).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Global(), null);
        }

        public static T Controller<T>(string user, string url = "http://127.0.0.1/") where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", url, ""), new HttpResponse(new StringWriter()));
            context.User = new GenericPrincipal(new GenericIdentity(user), new string[0]);
            HttpContext.Current = context;
            var requestContext = new RequestContext(new HttpContextWrapper(context), new RouteData());
            var name = typeof(T).Name.Substring(0, typeof(T).Name.Length - "Controller".Length);
            var controller = (T)ControllerBuilder.Current.GetControllerFactory().CreateController(requestContext, name);
            controller.ControllerContext = new ControllerContext(requestContext, controller);
            controller.Url = new UrlHelper(requestContext);
            return controller;
        }

        /// <summary>
        /// Runs the SQL on PSIMDB with the values given as name, value pairs; the first value read.
        /// </summary>
        public static object Sql(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["PSIMDB"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < values.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)values[i], values[i + 1] ?? DBNull.Value);
                }
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Binds and validates the model from the form values as the action invoker does.
        /// </summary>
        public static TModel Bind<TModel>(Controller controller, object form)
        {
            var values = new System.Collections.Specialized.NameValueCollection();
            foreach (var p in form.GetType().GetProperties())
            {
                values.Add(p.Name, (string)p.GetValue(form));
            }
            return (TModel)new DefaultModelBinder().BindModel(controller.ControllerContext, new ModelBindingContext
            {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(TModel)),
                ModelState = controller.ModelState,
                ValueProvider = new NameValueCollectionValueProvider(values, System.Globalization.CultureInfo.InvariantCulture)
            });
        }
    }
}
