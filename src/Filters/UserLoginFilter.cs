/*
 * An action filter attribute with no overrides, so it keeps every inherited default.
 */
using System.Web;
using System.Web.Mvc;

namespace MvcEnterprise.Filters
{
    public class UserLoginFilter : ActionFilterAttribute
    {

    }
}
