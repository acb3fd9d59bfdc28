/*
 * Collects containers in memory and renders them as a pipe-delimited text table. Add appends to
 * one list in call order. GenerateReport walks that list once per concrete container kind, so rows
 * are grouped by kind and keep insertion order within each group. Each non-empty group ends with
 * its own total row, and a grand total over every stored container closes the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using ElroZo.Container;
using ElroZo.Exception;

namespace ElroZo {
    public class Company {
        private readonly List<BaseContainer> containers = new();

        public void Add(BaseContainer container) {
            containers.Add(container);
        }

        public string GenerateReport() {
            var report = new StringBuilder();
            report.AppendLine("| Id    | Weight | Volume | Refrid | Fee |");

            // OfType also matches subclasses, and a kind with no containers prints neither rows
            // nor a total line.
            var fullContainers = containers.OfType<FullContainer>().ToList();
            if (fullContainers.Any()) {
                foreach (var container in fullContainers) {
                    report.AppendLine($"| Full Size {container.Id} | {container.Weight}kg | |" +
                                    $" {(container.IsRefrigerated ? "Y" : "N")} | €{container.Fee():F2} |");
                }
                report.AppendLine($"| Total | | | €{fullContainers.Sum(c => c.Fee()):F2} |");
            }

            var halfContainers = containers.OfType<HalfContainer>().ToList();
            if (halfContainers.Any()) {
                foreach (var container in halfContainers) {
                    report.AppendLine($"| Half Size {container.Id} | | {container.Volume}m3 | N/A |" +
                                    $" €{container.Fee():F2} |");
                }
                report.AppendLine($"| Total | | | €{halfContainers.Sum(c => c.Fee()):F2} |");
            }

            var quarterContainers = containers.OfType<QuarterContainer>().ToList();
            if (quarterContainers.Any()) {
                foreach (var container in quarterContainers) {
                    report.AppendLine($"| Quarter Size {container.Id} | | | N/A |" +
                                    $" €{container.Fee():F2} |");
                }
                report.AppendLine($"| Total | | | €{quarterContainers.Sum(c => c.Fee()):F2} |");
            }

            // Fees are floats formatted to two decimals, so with no containers at all this line
            // shows €0.00.
            report.AppendLine($"| Grand Total | | | €{containers.Sum(c => c.Fee()):F2} |");
            return report.ToString();
        }
    }
}
