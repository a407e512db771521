#!/usr/bin/env bash
# Stand-in printer: the system's print spooler (CUPS) with one queue, OFFICE, that writes each job
# as PostScript to a file (default /tmp/office-printer.ps; each job overwrites it) and is the
# default printer. Run as root: installs CUPS, starts its daemon in the background, adds the queue.
set -e
output=${1:-/tmp/office-printer.ps}
DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends cups
grep -q '^FileDevice Yes' /etc/cups/cups-files.conf || echo 'FileDevice Yes' >> /etc/cups/cups-files.conf
if ! lpstat -r 2>/dev/null | grep -q 'scheduler is running'; then
    cupsd -f > /dev/null 2>&1 &
    for i in $(seq 50); do
        lpstat -r 2>/dev/null | grep -q 'scheduler is running' && break
        sleep 0.2
    done
fi
# A raw queue writes no file, so the queue gets a generic PostScript driver.
lpadmin -p OFFICE -E -v "file://$output" -m drv:///sample.drv/generic.ppd
lpadmin -d OFFICE
lpstat -p OFFICE
