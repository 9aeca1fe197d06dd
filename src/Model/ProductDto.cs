/*
 * Plain data holder for a product entry, with identity, pricing, version, file, download, display
 * and ordering fields and no behaviour of its own.
 */
namespace CALVADOR.Plugin.Tools.Model
{
    public class ProductDto
    {
        public virtual int Id { get; set; }
        public virtual string Code { get; set; }
        public virtual string Name { get; set; }
        /// <summary>
        /// Both prices are double, so any arithmetic on them is binary floating point rather than
        /// decimal.
        /// </summary>
        public virtual double Price { get; set; }
        public virtual double DiscountPrice { get; set; }
        public virtual string Description { get; set; }
        public virtual string CurrentVersion { get; set; }
        public virtual string Os { get; set; }
        public virtual string FileSize { get; set; }
        /// <summary>
        /// PublishDate and FileSize are kept as text and are not parsed here.
        /// </summary>
        public virtual string PublishDate { get; set; }
        public virtual long DownloadTimes { get; set; }
        public virtual string Unit { get; set; }
        public virtual string ImgUrl { get; set; }
        public virtual string DownloadUrl { get; set; }
        public virtual string Options { get; set; }
        public virtual int AuditStatus { get; set; }
        public virtual int OrderNo { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual string UpdateInfoImgUrl { get; set; }
    }
}
