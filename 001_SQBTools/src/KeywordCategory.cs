using System;

/// <summary>
/// Kind of a SQL token: the keyword-map groups (Keyword, Function, SystemProcedure, SystemTable,
/// Operator) and the lexical kinds the tokenizer gives itself. End means the text is used up.
/// </summary>
internal enum KeywordCategory
{
    None,
    Normal,
    Keyword,
    Function,
    SystemProcedure,
    SystemTable,
    Operator,
    Comment,
    Quote,
    Symbol,
    Whitespace,
    End
}
