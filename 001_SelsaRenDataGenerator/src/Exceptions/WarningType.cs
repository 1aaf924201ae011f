namespace SelsaRen.DataGenerator.Exceptions
{
    /// <summary>
    /// Codes of the warnings (WRN_) and notes (INFO_) a project's check and generation give
    /// </summary>
    public static class WarningType
    {
        public const int WRN_TABLE_UNIQUE_SIZE_TOO_SMALL = 3;
        public const int WRN_PRIMARY_TABLE_NOT_ENOUGH_ROWS = 4;
        public const int WRN_PRIMARY_TABLE_UNCHECKED = 5;
        public const int WRN_MIN_ROWS_COUNT_REACHED = 6;
        public const int WRN_RANDOM_UNIQUE_ISNT_UNIQUE = 8;
        public const int WRN_ERROR_WHILE_GENERATION = 9;
        public const int WRN_ERROR_WHILE_GENERATION_ON_PRIMARY = 10;
        public const int INFO_UNIQUE_CHECKS_RECOMMENDED = 101;
        public const int INFO_UNIQ_MAT_EXIST = 102;
    }
}
