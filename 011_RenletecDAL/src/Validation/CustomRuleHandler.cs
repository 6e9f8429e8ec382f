using BLToolkit.Validation;

namespace Renletec.DAL.Validation
{
    /// <summary>
    /// Возвращает true, если валидация прошла успешно
    /// </summary>
    /// <param name="context">Контекст</param>
    public delegate bool CustomRuleHandler(ValidationContext context);
}
