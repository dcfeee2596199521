<%@ Application Language="C#" Inherits="DRAREREX.TALDEVO.WebApplication.Global" %>
