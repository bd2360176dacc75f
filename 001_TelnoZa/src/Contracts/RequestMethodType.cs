namespace TelnoZa.Contracts
{
    /// <summary>
    /// Member names are the HTTP method names, written in upper case.
    /// </summary>
    public enum RequestMethodType
    {
        GET,    // получить
        POST,   // создать
        PUT,    // обновить           (полностью изменить)
        PATCH,  // модифицировать     (частично изменить)
        DELETE  // удалить
    }
}
