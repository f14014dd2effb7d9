/*
 * Shape of the document sent to Elasticsearch: record id, document id, extracted text and dossier
 * number, each marked required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CEActElasticFeeder.Dto
{
    internal class ElasticDocumentDto
    {
        [Required]
        public Guid? Id { get; set; }

        [Required]
        public Guid? DocumentId { get; set; }

        [Required]
        public string Content { get; set; }

        [Required]
        public int? DossierId { get; set; }
    }
}
