#!/usr/bin/env bash
# Starts the update server stand-in (servidor.py) as https://actualizaciones.example on this machine:
# a hosts entry for the name, a certificate made here for it and trusted by the machine and by Mono,
# and the server on port 443 serving FOLDER. Run as root. Usage: stubs/servidor/iniciar.sh FOLDER
set -euo pipefail
carpeta="${1:?usage: iniciar.sh FOLDER}"
aqui="$(cd "$(dirname "$0")" && pwd)"
certs=/var/lib/hr-actualizaciones
mkdir -p "$certs"
grep -q "actualizaciones.example" /etc/hosts || echo "127.0.0.1 actualizaciones.example" >> /etc/hosts
if [ ! -f "$certs/servidor.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=actualizaciones.example" \
    -addext "subjectAltName=DNS:actualizaciones.example" -keyout "$certs/servidor.key" -out "$certs/servidor.crt" 2>/dev/null
  cp "$certs/servidor.crt" /usr/local/share/ca-certificates/actualizaciones-example.crt
  update-ca-certificates >/dev/null
  cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
fi
exec python3 "$aqui/servidor.py" "$carpeta" --puerto 443 --cert "$certs/servidor.crt" --clave "$certs/servidor.key"
