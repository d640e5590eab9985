// Classes and namespaces the pages construct or name in using lines without calling any member.

public class TransctionDescription
{
}

public class ExcelFile
{
}

namespace ExportCSV.Classes
{
    public class ClsSQLCSV
    {
    }
}

namespace BusinessLogicLayer
{
}

namespace EntityLayer.CommonELS
{
}

namespace MyCompnay.CommonTasks
{
}
