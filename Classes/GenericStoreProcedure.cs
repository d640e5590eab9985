/*
 * Runs a stored procedure and returns every result set it produces, or builds the matching EXEC
 * text for logging. Both methods read the same packed parameter strings split on '|'.
 * Procedure_DataSet reads the name, type, size and value parts; PrepareExecuteSpContent reads only
 * the name and value.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Runs a procedure from parameters packed as "name|type|size|value|direction".
/// </summary>
public class GenericStoreProcedure
{
    public enum ParamDBType { Varchar, Int }

    /// <summary>
    /// In shares the value of Input, so either name parses to the same member.
    /// </summary>
    public enum ParamType { Input, In = Input }

    public DataSet Procedure_DataSet(string[] parameters, string procedure)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(procedure, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            // A timeout of 0 lets the procedure run with no time limit.
            cmd.CommandTimeout = 0;
            foreach (string parameter in parameters)
            {
                // "Qty|Int|4|7|Input" gives the parameter @Qty, an int of size 4 with value "7".
                // The fifth part is not read, and every direction is set to Input.
                string[] part = parameter.Split('|');
                // Enum.Parse is case-sensitive here, so the type part must be exactly Varchar or
                // Int or it throws.
                ParamDBType type = (ParamDBType)Enum.Parse(typeof(ParamDBType), part[1]);
                SqlParameter p = cmd.Parameters.Add("@" + part[0], type == ParamDBType.Int ? SqlDbType.Int : SqlDbType.VarChar, Convert.ToInt32(part[2]));
                p.Value = part[3];
                p.Direction = ParameterDirection.Input;
            }
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                da.Fill(ds);
        }
        return ds;
    }

    /// <summary>
    /// The EXEC text of a call, for the debug log.
    /// </summary>
    public string PrepareExecuteSpContent(string[] parameters, string procedure)
    {
        string text = "EXEC " + procedure;
        for (int i = 0; i < parameters.Length; i++)
        {
            string[] part = parameters[i].Split('|');
            // Single quotes inside values are doubled: values "7" and "it's" give EXEC proc
            // @Qty='7',@Name='it''s'.
            text += (i == 0 ? " " : ",") + "@" + part[0] + "='" + part[3].Replace("'", "''") + "'";
        }
        return text;
    }
}
