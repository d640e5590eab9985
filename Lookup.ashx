<%@ WebHandler Language="C#" Class="Lookup" %>
