/*
 * Paragraph kinds are 1 and 2, so the default 0 matches neither.
 */
namespace TelnoZa.Models
{
    public enum CashbackPageItemParagraphType
    {
        Text = 0x01,
        Image = 0x02
    }
    public interface ICashbackPageItemParagraph
    {
        CashbackPageItemParagraphType Type { get; }
    }
}
